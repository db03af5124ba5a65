using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Entities;
using Obsavio.NetworkAccessClient.Common.UI.View;
using MainApp.Helpers.MessageBuilder;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MainApp.Views.Subviews
{
    /// <summary>
    /// Interaction logic for VPNProfilePropertiesDialog.xaml
    /// </summary>
    public partial class VPNProfilePropertiesDialog : Window
    {
        public VPNProfilePropertiesDialog()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Copies each timeout and retry field from the text boxes into the bound Message; the
        /// DataContext must be a Message or the cast throws. OK then closes the dialog.
        /// </summary>
        private void Validate(object sender, RoutedEventArgs e)
        {
            Message message = (Message)this.DataContext;

            double KeepAliveTimeoutDbValue;
            // TryParse leaves the value at 0 when the text is not a number, so blank or invalid
            // input is stored as 0.
            Double.TryParse(this.KeepAliveTimeoutText.Text, out KeepAliveTimeoutDbValue);

            // The cast to int truncates toward zero: "12.9" becomes 12 and "-0.5" becomes 0.
            message.KeepAliveTimeout = ((int)KeepAliveTimeoutDbValue);


            double ConnectTimeoutDbValue;
            Double.TryParse(this.ConnectTimeoutText.Text, out ConnectTimeoutDbValue);

            message.ConnectTimeout = ((int)ConnectTimeoutDbValue);

            double RetryTimeoutDbValue;
            Double.TryParse(this.RetryTimeoutText.Text, out RetryTimeoutDbValue);

            message.RetryTimeout = ((int)RetryTimeoutDbValue);


            double AccessControlTimeoutDbValue;
            Double.TryParse(this.AccessControlTimeoutText.Text, out AccessControlTimeoutDbValue);

            message.AccessControlTimeout = ((int)AccessControlTimeoutDbValue);

            double MaxRetryDbValue;
            Double.TryParse(this.MaxRetryAttemptsText.Text, out MaxRetryDbValue);

            message.MaxRetryAttempts = ((int)MaxRetryDbValue);
            this.DialogResult = true;
        }

    }
}
