/*
 * Code-behind for a ribbon toolbar bound to a ScannerViewModel. When a split button's drop-down
 * opens, it finds the first enabled menu item and, after a 250 ms timer that carries that item in
 * its Tag, gives it keyboard focus. Each loaded ribbon menu item has its side-bar border made
 * transparent and its first grid column shrunk to zero width.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.ScanningModule.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Threading;
using System;
using Obnevio.QuickFields.Controls;

namespace Obnevio.QuickFields.ScanningModule.Views
{
    public partial class ScannerControlToolbar : UserControl
    {
        /// <summary>
        /// One timer serves every split button; a new drop-down opening before the tick replaces
        /// the pending Tag.
        /// </summary>
        private DispatcherTimer delayFocusTimer = new DispatcherTimer();
        public ScannerControlToolbar(ScannerViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
            delayFocusTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            delayFocusTimer.Tick += DelayFocusTimer_Tick;
        }

        private void RibbonMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (((RibbonMenuItem)sender).GetChildWithName("PART_SideBarBorder", true) is Border sideBarBorder)
                {
                    sideBarBorder.Background = Brushes.Transparent;
                    // Assumes the border's parent is a Grid with at least one column; otherwise
                    // the exception goes to the catch below.
                    ColumnDefinition firstColumnDefn = ((Grid)sideBarBorder.Parent).ColumnDefinitions[0];
                    firstColumnDefn.MinWidth = 0;
                    firstColumnDefn.Width = new GridLength(0);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void RibbonSplitButton_DropDownOpened(object sender, EventArgs e)
        {
            RibbonSplitButton button = (RibbonSplitButton)sender;
            // Items are cast to ScanItemViewModel, so the button must hold only those.
            foreach (ScanItemViewModel scanItemVM in button.Items)
            {
                // A container not yet generated comes back null and is skipped.
                DependencyObject child = button.ItemContainerGenerator.ContainerFromItem(scanItemVM);
                if (child is RibbonMenuItem menuItem && menuItem.IsEnabled)
                {
                    delayFocusTimer.Tag = menuItem;
                    delayFocusTimer.Start();
                    break;
                }
            }
        }

        private void DelayFocusTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each Start yields exactly one focus attempt.
            delayFocusTimer.Stop();
            var menuItem = (RibbonMenuItem)delayFocusTimer.Tag;
            if (menuItem != null)
            {
                menuItem.Focus();
            }
            // Cleared so the timer does not keep a reference to the menu item.
            delayFocusTimer.Tag = null;
        }
    }
}
