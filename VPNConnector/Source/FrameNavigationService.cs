using System.Collections.Generic;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Views;
using System;
using System.ComponentModel;
using System.Windows;
using NLog;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Ioc;
using System.Linq;

namespace VPNConnector.Source
{
    /// <summary>
    /// This class allows us to abstract navigation code, as well as make it MVVM-friendly.
    /// It is assigned to the view model layer from the view layer. All commands within
    /// the view model layer that cause the page (e.g a Frame in WPF) to change will call
    /// navigation service that is instanciated from its axml.cs counterpart.
    /// </summary>
    public class FrameNavigationService : IFrameNavigationService, INavigationService, INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Maps page keys to URIs. Keys use the default comparer, which is ordinal and
        /// case-sensitive, so "Welcome" and "welcome" would be separate entries. A null key throws.
        /// </summary>
        readonly Dictionary<string, Uri> _pagesByKey;
        /// <summary>
        /// Holds page keys in visit order, for use when going back.
        /// </summary>
        readonly List<string> _historic;
        string _currentPageKey;
        /// <summary>
        /// This logger is static and shared by all instances. It is named "myApplication" rather
        /// than after the class, so NLog rules must target that name to route its output.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("myApplication");
        private object _parameter;
        #endregion

        #region properties

        /// <Summary>
        /// /TheCurrentPageKey
        /// </Summary>
        public string CurrentPageKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <Summary>
        /// ThePageParameter
        /// </Summary>
        public object Parameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <Summary>
        /// The main window's frame, found by its name "MainFrame" once.
        /// </Summary>
        public Frame MainFrame
        {
            get
            {
                if (App.currentMainFrame == null)
                    App.currentMainFrame = FindElementByName(App.AppMainWindow, "MainFrame") as Frame;
                return App.currentMainFrame;
            }
        }

        /// <Summary>
        /// The content that the frame shows now.
        /// </Summary>
        public object CurrentContent
        {
            get { return MainFrame.Content; }
        }
        #endregion

        /// <summary>
        /// The instance that ViewModelLocator registered, for callers that are not handed one.
        /// </summary>
        public static IFrameNavigationService GetInstance()
        {
            return SimpleIoc.Default.GetInstance<IFrameNavigationService>();
        }

        /// <summary>
        /// Initializes a new instance of the FrameNavigationService class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrameNavigationService()
        {
            // Both collections are created here and the fields are readonly, so they are never
            // null after construction.
            _pagesByKey = new Dictionary<string, Uri>();
            _historic = new List<string>();
        }

        /// <summary>
        /// Go back to the previous page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GoBack()
        {
            if (_historic.Count > 1)
            {
                string pageKey = _historic[_historic.Count - 2];
                _historic.RemoveRange(_historic.Count - 2, 2);
                Uri pageUri;
                lock (_pagesByKey)
                {
                    if (!_pagesByKey.TryGetValue(pageKey, out pageUri))
                        pageUri = new Uri(pageKey, UriKind.Relative);
                }
                NavigateToPage(pageUri);
            }
        }

        /// <summary>
        /// Navigate to a new page given its page key.
        /// </summary>
        /// <param name="pageKey">The Page key to navigate to</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        /// <summary>
        /// Navigate to a new page given its page key and optionally pass some data.
        /// </summary>
        /// <param name="pageKey">The Page key to navigate to</param>
        /// <param name="parameter">Parameter to send in with navigation</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void NavigateTo(string pageKey, object parameter)
        {
            Uri pageUri;
            lock (_pagesByKey)
            {
                if (!_pagesByKey.TryGetValue(pageKey, out pageUri))
                    throw new ArgumentException(string.Format("No such page: {0}", pageKey), nameof(pageKey));
            }
            NavigateToPage(pageUri);
            Parameter = parameter;
        }

        /// <summary>
        /// Loads the page at pageUri, shows it in the frame and keeps its key (the URI where none
        /// is configured) for GoBack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Page NavigateToPage(Uri pageUri)
        {
            Page page = (Page)Application.LoadComponent(pageUri);
            MainFrame.Navigate(page);
            string pageKey = GetPageKey(pageUri);
            _historic.Add(pageKey);
            CurrentPageKey = pageKey;
            OnPropertyChanged(nameof(CurrentPageKey));
            return page;
        }

        /// <summary>
        /// Loads the page at pageUri and shows it in a window of its own over the main window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Page NavigateForDialog(Uri pageUri)
        {
            Page page = (Page)Application.LoadComponent(pageUri);
            Window dialog = new Window { Content = page, Title = page.Title, Owner = App.AppMainWindow, SizeToContent = SizeToContent.WidthAndHeight };
            dialog.Show();
            return page;
        }

        /// <summary>
        /// The key under which pageUri is configured, or the URI itself.
        /// </summary>
        private string GetPageKey(Uri pageUri)
        {
            lock (_pagesByKey)
            {
                string pageKey = _pagesByKey.FirstOrDefault(p => p.Value.OriginalString == pageUri.OriginalString).Key;
                return pageKey ?? pageUri.OriginalString;
            }
        }

        /// <summary>
        /// Add a page to the List
        /// </summary>
        /// <param name="pageKey">The page Key</param>
        /// <param name="pageUri">The uri </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Configure(string pageKey, Uri pageUri)
        {
            lock (_pagesByKey)
            {
                _pagesByKey[pageKey] = pageUri;
            }
        }
        #region FindV3

        /// <summary>
        /// This method is static and uses no instance state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FrameworkElement FindElementByName(DependencyObject depObj, string name)
        {
            if (depObj == null)
                return null;

            foreach (object child in LogicalTreeHelper.GetChildren(depObj))
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name)
                    return element;

                FrameworkElement found = child is DependencyObject ? FindElementByName((DependencyObject)child, name) : null;
                if (found != null)
                    return found;
            }
            return null;
        }
        #endregion FindV3

        #region Event Handlers

        /// <summary>
        /// Declared for INotifyPropertyChanged, so WPF bindings can subscribe to changes on this
        /// service.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// CallerMemberName fills propertyName with the caller's name. For example, a call made
        /// from the CurrentPageKey setter passes "CurrentPageKey".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
