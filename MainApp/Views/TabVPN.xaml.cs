using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Windows.Interop;
using MainApp.ViewModel;
using NLog;
using System.Windows;
using GalaSoft.MvvmLight;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using Obsavio.NetworkAccessClient.Common.UI.View;
using System.Windows.Input;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.Runtime.CompilerServices;
using System.Runtime.Caching;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using MainApp.Common.Helpers;
using MainApp.Messages;



namespace MainApp.Views
{
    /// <summary>
    /// The "VPN" tab page of the main Obsavio Network Access Client window.
    /// </summary>
    public partial class TabVPN : UserControl
    {
        GridViewColumnHeader _lastHeaderClicked = null;
        /// <summary>
        /// With _lastHeaderClicked, this decides whether the next click on the same header reverses
        /// the order; null until the first sort.
        /// </summary>
        ListSortDirection _lastDirection = ListSortDirection.Ascending;
        ObjectCache cache = MemoryCache.Default;

        public TabVPN()
        {
            InitializeComponent();
            // A column header handles its click itself, so the list hears it as a handled event.
            itemsListView.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(ItemsListView_MouseUp), true);
            // The toggle shows the view model's state until the service's status changes it.
            ConnDisconnToggleButton.Click += (sender, e) => ChangeConnDisconToggleButtonState();
            DataContextChanged += TabVPN_DataContextChanged;
            // Window.GetWindow gives null until the tab sits in a window, hence Loaded rather than
            // the constructor.
            Loaded += (sender, e) => ViewModel.CollectionViewListener.View = Window.GetWindow(this);
        }

        /// <summary>
        /// DataContext must be a TabVPNViewModel; any other type throws on the cast.
        /// </summary>
        TabVPNViewModel ViewModel => (TabVPNViewModel)DataContext;

        void TabVPN_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model is unhooked so it can no longer sort this list or flip this
            // toggle.
            if (e.OldValue is TabVPNViewModel old)
            {
                old.SortProfileList -= ProfileSorting;
                old.PropertyChanged -= ViewModel_PropertyChanged;
            }
            if (e.NewValue is TabVPNViewModel model)
            {
                model.SortProfileList += ProfileSorting;
                model.PropertyChanged += ViewModel_PropertyChanged;
                // The events report only later changes, so the list and toggle are brought in line
                // with the new model at once.
                ProfileSorting();
                ChangeConnDisconToggleButtonState();
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Queued on the tab's dispatcher, so the toggle is set on the UI thread, whichever
            // thread raised the change.
            if (e.PropertyName == nameof(TabVPNViewModel.IsConDisconToggleChecked))
                Dispatcher.BeginInvoke((Action)ChangeConnDisconToggleButtonState);
        }

        /// <summary>
        /// 'Add' button handler.
        /// </summary>
        void ButtonNewProfile_Click(object sender, RoutedEventArgs e)
        {
            // FindResource throws if no "AddProfilePage" resource is in scope.
            ViewModel.NewVPNProfileCommand.Execute(FindResource("AddProfilePage"));
        }

        /// <summary>
        /// Sorts the list by the column and in the direction that VPNMisc keeps.
        /// </summary>
        void ProfileSorting()
        {
            Tuple<VPNProfileSortType, VPNProfileSortOrder> sorting = VPNMisc.GetVPNProfileSorting();
            // The header knows its column only once the list is laid out, so the column is found by its header.
            GridViewColumn column = ((GridView)itemsListView.View).Columns
                .FirstOrDefault(c => ((c.Header as GridViewColumnHeader)?.Tag as string) == GetSortTypeName(sorting.Item1));
            // No header tag names the stored sort type, so the current sort and _last fields stay
            // as they are.
            if (column == null)
                return;
            _lastHeaderClicked = (GridViewColumnHeader)column.Header;
            _lastDirection = ToListSortDirection(sorting.Item2);
            // Cleared first so the list has only one sort key.
            itemsListView.Items.SortDescriptions.Clear();
            // A sortable column needs a Binding as its DisplayMemberBinding; its path is the
            // property sorted on.
            itemsListView.Items.SortDescriptions.Add(new SortDescription(((Binding)column.DisplayMemberBinding).Path.Path, _lastDirection));
        }

        /// <summary>
        /// Opens the list's menu for the row's profile.
        /// </summary>
        void ButtonRowMenu_Click(object sender, RoutedEventArgs e)
        {
            // Selected first, so commands acting on the selection use this row's profile.
            itemsListView.SelectedItem = ((FrameworkElement)sender).DataContext;
            itemsListView.ContextMenu.PlacementTarget = (UIElement)sender;
            // The menu would take the row's profile from its placement target; its commands are the tab's.
            itemsListView.ContextMenu.DataContext = DataContext;
            itemsListView.ContextMenu.IsOpen = true;
        }

        void ItemsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on a header or empty space is not on a ListViewItem and is ignored.
            if (FindAncestor<ListViewItem>(e.OriginalSource) != null && ViewModel.EditVPNProfileCommand.CanExecute(null))
                ViewModel.EditVPNProfileCommand.Execute(null);
        }

        void ButtonConn_Click(object sender, RoutedEventArgs e)
        {
            ClientMessaging.SendMessage(new StartVPNConnection());
        }

        void ButtonDiscon_Click(object sender, RoutedEventArgs e)
        {
            // The command runs only while the toggle is checked; otherwise the click does nothing.
            if (ViewModel.IsConDisconToggleChecked)
                ViewModel.ConnDisconnVPNCommand.Execute(null);
        }

        /// <summary>
        /// A click on a column header sorts by that column, the other way round on a second click,
        /// and VPNMisc keeps it.
        /// </summary>
        void ItemsListView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridViewColumnHeader header = FindAncestor<GridViewColumnHeader>(e.OriginalSource);
            // Clicks outside a header with a string Tag are ignored.
            if (!(header?.Tag is string tag))
                return;
            // Example: the same header clicked while ascending gives descending; a new header, or
            // the same one while descending, gives ascending.
            ListSortDirection direction = header == _lastHeaderClicked && _lastDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            // Stored first because ProfileSorting reads the order back from VPNMisc; an unknown
            // tag is stored as Description.
            VPNMisc.SetVPNProfileSorting(ParseSortType(tag), ToProfileSortOrder(direction));
            ProfileSorting();
        }

        void ChangeConnDisconToggleButtonState()
        {
            ConnDisconnToggleButton.IsChecked = ViewModel.IsConDisconToggleChecked;
            ConnDisconnToggleButton.Content = ViewModel.IsConDisconToggleChecked ? "Disconnect" : "Connect";
        }

        static T FindAncestor<T>(object source) where T : DependencyObject
        {
            // VisualTreeHelper.GetParent throws for elements that are not Visual, such as text
            // content, so those climb the logical tree instead.
            for (DependencyObject element = source as DependencyObject; element != null; element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
                if (element is T found)
                    return found;
            // Also reached when source is not a DependencyObject.
            return null;
        }

        /// <summary>
        /// The sort type that a column header's tag names; Description for any other tag.
        /// </summary>
        internal static VPNProfileSortType ParseSortType(string tag)
        {
            {
                // Matching is case-sensitive, so header tags must spell the enum names exactly.
                return Enum.TryParse(tag, out VPNProfileSortType type) ? type : VPNProfileSortType.Description;
            }
        }

        internal static String GetSortTypeName(VPNProfileSortType type)
        {
            {
                // Must yield the same text as the header tags, or ProfileSorting finds no column.
                return type.ToString();
            }
        }

        /// <summary>
        /// Map ListSortDirection to VPNProfileSortOrder.
        /// </summary>
        internal static VPNProfileSortOrder ToProfileSortOrder(ListSortDirection direction)
        {
            {
                // Anything but Descending maps to Ascending.
                return direction == ListSortDirection.Descending ? VPNProfileSortOrder.Descending : VPNProfileSortOrder.Ascending;
            }
        }

        /// <summary>
        /// Map VPNProfileSortOrder to ListSortDirection.
        /// </summary>
        internal static ListSortDirection ToListSortDirection(VPNProfileSortOrder order)
        {
            {
                return order == VPNProfileSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
        }
    }
}
