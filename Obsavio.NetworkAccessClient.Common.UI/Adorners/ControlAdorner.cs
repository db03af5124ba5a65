/*
 * An adorner that draws nothing: it reports no visual children and measures and arranges to zero
 * size, so it adds nothing visible over the element it is attached to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Adorners
{
    class ControlAdorner : Adorner
    {
        public ControlAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        //This is the only item that will be adorned
        private Control Control
        {
            get
            {
                // Because of the as cast, this is null when the adorned element is not a Control.
                return this.AdornedElement as Control;
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns null for any index, which matches the child count of zero, so layout never has a
        /// child to fetch.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return null;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return new Size(0, 0);
        }
    }
}
