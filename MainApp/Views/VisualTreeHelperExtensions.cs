using System.Windows;
using System.Windows.Media;

namespace MainApp.Views
{
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// The first element of type T below the given one, depth first; null when there is none.
        /// </summary>
        public static T FindInVisualTreeDown<T>(Visual element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T found = child as T ?? (child is Visual visual ? FindInVisualTreeDown<T>(visual) : null);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
