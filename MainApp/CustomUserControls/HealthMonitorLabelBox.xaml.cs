/*
 * Declares a WPF user control exposing one bindable string, Label, stored as a dependency property
 * with an empty-string default; the wrapper property only forwards to GetValue and SetValue.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MainApp.CustomUserControls
{
    public partial class HealthMonitorLabelBox
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(HealthMonitorLabelBox), new PropertyMetadata(""));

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

        /// <summary>
        /// Loads the control's XAML markup through InitializeComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HealthMonitorLabelBox() => this.InitializeComponent();
    }
}
