/*
 * Code-behind for the thumbnail view of the pages. It is driven by a DocumentListViewModel, the
 * same view-model type the document list uses, and answers that view model's scroll requests and
 * focus requests named "ScannedPages" by acting on the Viewer list.
 */
using System;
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
    /// Interaction logic for DocumentThumbnailsView.xaml
    /// </summary>
    public partial class DocumentThumbnailsView : UserControl
    {
        public DocumentThumbnailsView(DocumentListViewModel documentThumbnailViewModel, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            this.DataContext = documentThumbnailViewModel;

            this.Viewer.SelectionChanged += Viewer_SelectionChanged;
            documentThumbnailViewModel.SetFocusOnDocument += DocumentThumbnailViewModel_SetFocusOnDocument;
            documentThumbnailViewModel.ScrollDocumentIntoView += DocumentListViewModel_ScrollDocumentIntoView;
        }

        private void DocumentListViewModel_ScrollDocumentIntoView(object sender, Obnevio.EventArgs<DocumentViewModel> e)
        {
            if (e.Value != null)
            {
                // A null document in the request is skipped, so the list only scrolls to a real
                // item.
                Viewer.ScrollIntoView(e.Value);
            }
        }

        private void DocumentThumbnailViewModel_SetFocusOnDocument(object sender, Obnevio.EventArgs<string> e)
        {
            // Only requests that name this view move the focus, so a request meant for the
            // document list does not pull focus into the thumbnails.
            if (e.Value == "ScannedPages" && Viewer.SelectedItem != null)
            {
                // The container is null when the selected page is virtualized out of view, and
                // then the request is dropped.
                FrameworkElement container = (FrameworkElement)Viewer.ItemContainerGenerator.ContainerFromItem(Viewer.SelectedItem);
                if (container != null)
                {
                    // Queued on the dispatcher so the layout is refreshed before Focus runs on the
                    // container.
                    Viewer.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Viewer.UpdateLayout();
                        container.Focus();
                    }));
                }
            }
        }

        private void Viewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
