/*
 * Defines the bindable inputs of a WPF user control: four dependency properties, three strings
 * defaulting to an empty string and one untyped image value defaulting to null. Each is wrapped by
 * a CLR property that only forwards to GetValue and SetValue. Bindings, styles and XAML attributes
 * set the dependency property directly and skip the wrapper, so any logic added to a wrapper
 * setter would not run for them; it belongs in property metadata callbacks instead.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MainApp.CustomUserControls
{
    public partial class HealthMonitorBox
    {
        /// <summary>
        /// Registered under the name "Label", which must match the wrapper's name for XAML and
        /// bindings to resolve it.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(HealthMonitorBox), new PropertyMetadata(""));

        /// <summary>
        ///     Label of the Status Box
        /// </summary>
        public string Label
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (string)GetValue(LabelProperty);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty TextValueProperty = DependencyProperty.Register("TextValue", typeof(string), typeof(HealthMonitorBox), new PropertyMetadata(""));

        /// <summary>
        ///     Label that updates depending on values
        /// </summary>
        public string TextValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (string)GetValue(TextValueProperty);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(TextValueProperty, value);
        }

        /// <summary>
        /// Typed as object, so any value is accepted without a type check; null is the default.
        /// </summary>
        public static readonly DependencyProperty ImageValueProperty = DependencyProperty.Register("ImageValue", typeof(object), typeof(HealthMonitorBox), new PropertyMetadata(null));

        /// <summary>
        ///     Image that shows current status
        /// </summary>
        public object ImageValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(ImageValueProperty);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(ImageValueProperty, value);
        }

        public static readonly DependencyProperty TextActionValueProperty = DependencyProperty.Register("TextActionValue", typeof(string), typeof(HealthMonitorBox), new PropertyMetadata(""));

        /// <summary>
        ///     Label with Action Text
        /// </summary>
        public string TextActionValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (string)GetValue(TextActionValueProperty);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(TextActionValueProperty, value);
        }

        /// <summary>
        /// InitializeComponent loads the control's XAML markup, so it must run before any generated
        /// named elements are used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HealthMonitorBox() => this.InitializeComponent();
    }
}
