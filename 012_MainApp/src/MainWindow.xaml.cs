using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using System.ComponentModel;
using System.Windows;

namespace MainApp
{
    /// <summary>
    /// The main ACL application window.
    /// </summary>
    public partial class MainWindow : ObsavioWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        void ObsavioNAC_Closing(object sender, CancelEventArgs e)
        {
            ((MainApp.ViewModel.MainViewModel)DataContext).ClosingWindowCommand.Execute(e);
        }
    }
}
