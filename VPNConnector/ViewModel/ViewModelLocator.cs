/*
 * Sets up the application's object container once, in a static constructor: first one shared
 * navigation service with its page keys, then the seven view models, all in SimpleIoc.Default. The
 * instance properties, which views bind to, each resolve their view model from that container.
 * View models such as VPNStatusViewModel and WelcomeViewModel receive the registered
 * IFrameNavigationService through their constructors. FrameNavigationService.GetInstance resolves
 * that same service for code that is not handed one.
 */
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using NLog;
using System;
using System.Runtime.CompilerServices;
using VPNConnector.Source;

namespace VPNConnector.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Runs once, before the first ViewModelLocator is created or any static member is used, so
        /// registration is complete before any binding reads a property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ViewModelLocator()
        {
            logger = LogManager.GetLogger(nameof(ViewModelLocator));

            // The navigation service is registered before the view models whose constructors ask
            // for it.
            SetupServices();

            // Registering the ViewModels
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<WelcomeViewModel>();
            SimpleIoc.Default.Register<VPNStatusViewModel>();
            SimpleIoc.Default.Register<ConnectVPNViewModel>();
            SimpleIoc.Default.Register<ConnectionDetailsViewModel>();
            SimpleIoc.Default.Register<MOTDViewModel>();
            SimpleIoc.Default.Register<PasswordChangeViewModel>();

            logger.Debug("ViewModelLocator() end");
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            // SimpleIoc hands back the same default instance on every read, so each page binding
            // to this property shares one view model and its state.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<MainViewModel>();
            }
        }
        /// <summary>
        /// Gets the ConnectVPNPage property.
        /// </summary>
        public ConnectVPNViewModel ConnectVPNPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<ConnectVPNViewModel>();
            }
        }

        /// <summary>
        /// Gets the WelcomePage property.
        /// </summary>
        public WelcomeViewModel WelcomePage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<WelcomeViewModel>();
            }
        }

        /// <summary>
        /// Gets the VPNStatusPage property.
        /// </summary>
        public VPNStatusViewModel VPNStatusPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<VPNStatusViewModel>();
            }
        }

        /// <summary>
        /// Gets the ConnectionDetailsPage property.
        /// </summary>
        public ConnectionDetailsViewModel ConnectionDetailsPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<ConnectionDetailsViewModel>();
            }
        }

        /// <summary>
        /// Gets the MOTDPage property.
        /// </summary>
        public MOTDViewModel MOTDPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<MOTDViewModel>();
            }
        }

        /// <summary>
        /// Gets the PasswordChangePage property.
        /// </summary>
        public PasswordChangeViewModel PasswordChangePage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SimpleIoc.Default.GetInstance<PasswordChangeViewModel>();
            }
        }

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetupServices()
        {
            FrameNavigationService navigationService = new FrameNavigationService();
            // Each key maps to /UI/View/<key>.xaml, so "VPNStatusView" becomes
            // /UI/View/VPNStatusView.xaml. NavigateTo accepts only these keys and throws
            // ArgumentException for any other, and GetPageKey maps these URIs back to their keys
            // for the history.
            foreach (string page in new[] { "OurVpnConnect", "ConnectorView", "ConnectVPNView", "VPNStatusView", "PasswordChangeView", "ManageVPNProfiles", "WelcomeView", "MainView" })
            {
                navigationService.Configure(page, new Uri("/UI/View/" + page + ".xaml", UriKind.Relative));
            }
            // The factory returns this one object, so every resolution shares a single page
            // history and CurrentPageKey.
            SimpleIoc.Default.Register<IFrameNavigationService>(() => navigationService);
        }

        /// <summary>
        /// Set first thing in the static constructor, so it is ready before the closing debug
        /// message.
        /// </summary>
        private static Logger logger;
    }
}
