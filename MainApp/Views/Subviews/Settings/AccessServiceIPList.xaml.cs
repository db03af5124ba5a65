/*
 * A window listing the custom service IP addresses kept locally. The constructor loads the stored
 * list, copies it into an ObservableCollection bound to the grid, and sizes the grid to its rows.
 * When the list is empty, it binds one blank item so there is a row to edit. A committed row edit
 * writes the address of every grid item back through ServiceIPListRequest. The save is deferred
 * through the dispatcher.
 */
using Obsavio.NetworkAccessClient.Common.Entities.ServiceIPList;
using MainApp.RestAPI.ServiceIPList;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace MainApp.Views.Subviews.Settings
{
    /// <summary>
    /// Interaction logic for AccessServiceIPList.xaml
    /// </summary>
    public partial class AccessServiceIPList : Window
    {
        public AccessServiceIPList()
        {
            InitializeComponent();
            // Keeps the height set in XAML unless it is changed below.
            double ipBoxHeight = ServiceAddrDataGrid.Height;


            // The result must not be null, because Count is read just below.
            var items = ServiceIPListRequest.GetCustomIPListLocal();
            try
            {
                if (items.Count > 0)
                {
                    // The collection copies the items, so rows the user adds or edits change this
                    // collection and not the loaded list.
                    ObservableCollection<CustomServiceIP> itemsList = new ObservableCollection<CustomServiceIP>(items);
                    ServiceAddrDataGrid.ItemsSource = itemsList;
                    if (ServiceAddrDataGrid.Items.Count > 0)
                    {
                        // The grid's first visual child exists only once its template is applied.
                        // If there is none yet, the scrolling change is skipped.
                        var border = VisualTreeHelper.GetChildrenCount(ServiceAddrDataGrid) > 0
                            ? VisualTreeHelper.GetChild(ServiceAddrDataGrid, 0) as Decorator
                            : null;
                        if (border != null)
                        {
                            var scroll = border.Child as ScrollViewer;
                            if (scroll != null)
                            {
                                // Turning off content scrolling makes the grid scroll by pixels
                                // instead of by whole rows.
                                scroll.CanContentScroll = false;
                            }
                        }
                        // Each row is 27 pixels, with one extra row. Example: 3 addresses give (3
                        // + 1) * 27 = 108.
                        ipBoxHeight = ((ServiceAddrDataGrid.Items.Count + 1) * 27);
                    }
                    else
                    {
                        // Height of a single 27-pixel row.
                        ipBoxHeight = 27;
                    }
                    ServiceAddrDataGrid.Height = ipBoxHeight;


                }
                else
                {
                    // A blank row gives the user somewhere to type the first address. The grid
                    // keeps its XAML height.
                    CustomServiceIP emptyItem = new CustomServiceIP();
                    ObservableCollection<CustomServiceIP> itemsList = new ObservableCollection<CustomServiceIP>();
                    itemsList.Add(emptyItem);
                    ServiceAddrDataGrid.ItemsSource = itemsList;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns null when the row or its cell presenter is missing. If the cell container has
        /// not been generated, the grid first scrolls the row and column into view and then asks
        /// again, which can still give null.
        /// </summary>
        private static DataGridCell GetDataGridCell(DataGrid grid, DataGridRow row, int columnIndex)
        {
            if (row == null) return null;
            DataGridCellsPresenter cellsPresenter = VisualTreeHelperExtensions.FindInVisualTreeDown<DataGridCellsPresenter>(row);
            if (cellsPresenter == null) return null;
            DataGridCell cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            if (cell == null)
            {
                grid.ScrollIntoView(row, grid.Columns[columnIndex]);
                cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            }
            return cell;
        }

        /// <summary>
        /// Keeps the list in the registry once an edited or added row is committed (its values
        /// reach its item after this event).
        /// </summary>
        private void ServiceAddrDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Cancelled edits are not saved.
            if (e.EditAction != DataGridEditAction.Commit)
                return;
            // The save is queued on the dispatcher, so it runs after the commit has finished. It
            // saves the Address of every item in the grid in order, including a blank item left in
            // the list.
            Dispatcher.BeginInvoke(new Action(() => ServiceIPListRequest.SaveCustomIPListLocal(((IEnumerable<CustomServiceIP>)ServiceAddrDataGrid.ItemsSource).Select(i => i.Address))));
        }
    }
}
