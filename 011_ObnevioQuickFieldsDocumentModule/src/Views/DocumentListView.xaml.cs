/*
 * Code-behind that links a DocumentListViewModel to the Master list. It forwards the view model's
 * scroll and focus requests to the list and opens the filter toggle whenever ShowFilter turns
 * true. It also repairs the selection when the current item is deselected during a
 * multi-selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Unity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using System.Windows.Threading;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for DocumentListView.xaml
    /// </summary>
    public partial class DocumentListView : UserControl
    {
        public DocumentListView(DocumentListViewModel documentListViewModel)
        {
            InitializeComponent();
            this.DataContext = documentListViewModel;
            this.Master.SelectionChanged += Master_SelectionChanged;

            documentListViewModel.SetFocusOnDocument += DocumentListViewModel_SetFocusOnDocument;
            documentListViewModel.ScrollDocumentIntoView += DocumentListViewModel_ScrollDocumentIntoView;
            // Ctrl+F's pulse of ShowFilter opens the filter; the toggle keeps it open.
            documentListViewModel.PropertyChanged += (s, e) => { if (e.PropertyName == "ShowFilter" && documentListViewModel.ShowFilter) FilterToggle.IsChecked = true; };
        }

        private void DocumentListViewModel_ScrollDocumentIntoView(object sender, Obnevio.EventArgs<DocumentViewModel> e)
        {
            if( e.Value != null )
            {
                Master.ScrollIntoView( e.Value );
            }
        }

        private void DocumentListViewModel_SetFocusOnDocument(object sender, Obnevio.EventArgs<string> e)
        {
            // The string names the target view; the thumbnails view handles the same event but
            // reacts to a different name.
            if(e.Value == "DocumentList" && Master.SelectedItem != null)
            {
                // ContainerFromItem returns null while the item has no generated container, for
                // example when it is virtualized out of view, and then nothing is focused.
                FrameworkElement container = (FrameworkElement)Master.ItemContainerGenerator.ContainerFromItem(Master.SelectedItem);
                if (container != null)
                {
                    // Deferring to the dispatcher lets pending layout finish before focus moves,
                    // so the container is measured and visible.
                    Master.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Master.UpdateLayout();
                        container.Focus();
                    }));
                }
            }
        }

        /// <summary>
        /// Setting SelectedItem below raises SelectionChanged again; this flag stops that nested
        /// call from re-entering the logic.
        /// </summary>
        private bool updatingSelection;
        private void Master_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the reported SelectedItem is among the removed items, the first still-selected
            // item becomes the new one, or null if none is left. Example: A, B and C are selected
            // and A is deselected, so B becomes the new SelectedItem.
            if (!updatingSelection && e.RemovedItems.Count > 0 && e.RemovedItems.Contains(Master.SelectedItem))
            {
                this.updatingSelection = true;
                object nextItem = Master.SelectedItems.Cast<DocumentViewModel>().FirstOrDefault(item => !e.RemovedItems.Contains(item));
                this.Master.SelectedItem = nextItem;
                this.updatingSelection = false;
            }
        }
    }
}
