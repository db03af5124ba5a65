using System.Windows;

namespace Obsavio.NetworkAccessClient.Common.Styling
{
    /// <summary>
    /// The window that the client's apps derive their main windows from.
    /// </summary>
    public class ObsavioWindow : Window
    {
    }
}
