/*
 * A user control that forwards calls to onClick as its own Click event and holds an untyped,
 * bindable Command value.
 */
using System.Windows;
using System.Windows.Controls;

namespace MainApp.CustomUserControls
{
    /// <summary>
    /// Interaction logic for ArrowButton.xaml
    /// </summary>
    public partial class ArrowButton : UserControl
    {

        #region Public properties

        public event RoutedEventHandler Click;

        /// <summary>
        /// No change callback is registered, so setting Command only stores the value and triggers
        /// nothing else.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), (typeof(object)), typeof(ArrowButton), new PropertyMetadata((PropertyChangedCallback)null));
        public object Command
        {
            get { return GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        internal ArrowButton parent;
        #endregion

        public ArrowButton()
        {
            InitializeComponent();
        }

        private void onClick(object sender, RoutedEventArgs e)
        {
            // The sender is replaced with this control, so handlers never see the element that
            // first raised the event.
            Click?.Invoke(this, e);
        }


    }
}
