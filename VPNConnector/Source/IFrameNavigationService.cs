using System;
using System.Windows.Controls;

namespace VPNConnector.Source
{
    public interface IFrameNavigationService : GalaSoft.MvvmLight.Views.INavigationService
    {
        /// <summary>
        /// Value passed with the most recent navigation; callers cast it themselves.
        /// </summary>
        object Parameter { get; }

        /// <summary>
        /// The content that the frame shows now.
        /// </summary>
        object CurrentContent { get; }

        /// <summary>
        /// The main window's frame that the pages are shown in.
        /// </summary>
        Frame MainFrame { get; }

        /// <summary>
        /// Shows the page at pageUri in the frame and returns it.
        /// </summary>
        Page NavigateToPage(Uri pageUri);

        /// <summary>
        /// Shows the page at pageUri in a dialog over the main window and returns it.
        /// </summary>
        Page NavigateForDialog(Uri pageUri);
    }
}
