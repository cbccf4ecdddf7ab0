/*
 * Loads page thumbnails lazily on a background task, and only for pages whose containers are
 * visible inside the Scroller. Becoming visible, a new data context and each scroll event queue a
 * load pass on a factory whose scheduler is built with a concurrency level of 1, so passes are
 * meant to run one after another. Data context and scroll changes first cancel the current token
 * source and make a new one, so an older pass stops at its next check. Each loaded page bumps the
 * document view model's PagesLoaded on the UI thread, and at the page count it becomes -1, which
 * later passes read as finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Utilities;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// The thumbnail (page selector) view for a single document.
    /// </summary>
    public partial class SingleDocumentThumbnailView : UserControl
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler that queues a load pass.
        /// </summary>
        private System.Threading.Tasks.TaskFactory factory;
        /// <summary>
        /// Replaced after each cancel, so only the newest pass holds an uncancelled token.
        /// </summary>
        private System.Threading.CancellationTokenSource tokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleDocumentThumbnailView"/> class.
        /// </summary>
        public SingleDocumentThumbnailView()
        {
            InitializeComponent();
            IsVisibleChanged += OnVisibleChanged;
            DataContextChanged += OnDataContextChanged;
            factory = new System.Threading.Tasks.TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));
            tokenSource = new System.Threading.CancellationTokenSource();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A pass is queued only when the control becomes visible, and the current token is
                // not cancelled first.
                if ((bool)e.NewValue)
                {
                    // The token goes in as the task's state object, so the pass itself checks it
                    // for cancellation.
                    factory.StartNew(delegate (object token) { ScrollChanged((System.Threading.CancellationToken)token); }, tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Cancel before replacing: the old source must be flagged while older passes still
                // hold its token.
                tokenSource.Cancel();
                tokenSource = new System.Threading.CancellationTokenSource();
                factory.StartNew(delegate (object token) { ScrollChanged((System.Threading.CancellationToken)token); }, tokenSource.Token);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                tokenSource.Cancel();
                tokenSource = new System.Threading.CancellationTokenSource();
                factory.StartNew(delegate (object token) { ScrollChanged((System.Threading.CancellationToken)token); }, tokenSource.Token);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void ScrollChanged(System.Threading.CancellationToken myToken)
        {
            // Nothing is scanned when there is no DocumentViewModel or all its pages are already
            // loaded.
            if(IsDocumentLoaded())
            {
                return;
            }
            for (int i = 0; i < DocumentPages.Items.Count; i++)
            {
                try
                {
                    // Checked for each page, so a newer scroll stops this pass partway through the
                    // list.
                    if (myToken.IsCancellationRequested)
                    {
                        break;
                    }

                    PageViewModel pageView = DocumentPages.Items[i] as PageViewModel;
                    // Pages already loaded or being loaded by an earlier pass are skipped.
                    if (pageView.IsLoaded || pageView.IsLoading)
                    {
                        continue;
                    }

                    var container = DocumentPages.ItemContainerGenerator.ContainerFromItem(pageView) as FrameworkElement;
                    if (container == null)
                    {
                        // No container has been generated for this item, so it cannot be checked
                        // for visibility.
                        continue;
                    }

                    if (UIUtil.IsUserVisible(container, Scroller, Dispatcher))
                    {
                        // IsLoading is set before the pause, and put back to false if the pass is
                        // cancelled, so a later pass can still load this page.
                        pageView.IsLoading = true;
                        System.Threading.Thread.Sleep(15);
                        if (myToken.IsCancellationRequested)
                        {
                            pageView.IsLoading = false;
                            break;
                        }

                        pageView.LoadDefaultThumbnail();
                        pageView.IsLoaded = true;
                        pageView.IsLoading = false;
                        CheckFinishedLoading();
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            }
        }

        private void CheckFinishedLoading()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (this.DataContext is DocumentViewModel docView)
                    {
                        // Example: a 3-page document reaches PagesLoaded 3 after its third
                        // thumbnail, equals Pages.Count and is set to -1.
                        docView.PagesLoaded++;
                        if (docView.PagesLoaded == docView.Pages.Count)
                        {
                            docView.PagesLoaded = -1;
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
        private bool IsDocumentLoaded()
        {
            bool isLoaded = false;

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // True when the DataContext is not a DocumentViewModel or PagesLoaded has been
                    // set to -1.
                    isLoaded = !(this.DataContext is DocumentViewModel docView) || docView.PagesLoaded < 0;
                }));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            // If the dispatcher call throws, false is returned and the pass goes on scanning.
            return isLoaded;
        }
    }
}
