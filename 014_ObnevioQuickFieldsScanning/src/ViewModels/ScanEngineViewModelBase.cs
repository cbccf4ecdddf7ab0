/*
 * Lists document-class configurations with thumbnail previews and lets the user include at most
 * one of them in the workspace's processing set. Configurations are fetched into a static list of
 * DocumentClassImageGenerator objects that every instance shares. Each instance wraps those
 * generators in its own DocumentClassItem collection, built on the UI thread. Thumbnails start as
 * a text placeholder and are replaced from background threads as sample images arrive, passing
 * from generator to item through PropertyChanged. A single-shot timer that re-arms itself and a
 * server-change event both trigger a full reload, and each Include change is pushed to
 * startPageNewViewModel.Workspace before Validate runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    /// <summary>
    /// Derived pages chain to the protected constructor and can set Validated, ValidateCommand and
    /// DocumentClasses through their protected setters.
    /// </summary>
    public class ScanEngineViewModelBase : BindableBase, INavigationAware
    {
        /// <summary>
        /// Being private, it leaves the protected constructor as the only one a derived class can
        /// chain to.
        /// </summary>
        private ScanEngineViewModelBase() { }
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// Static, so all instances and all derived page types share one set of generators and
        /// their thumbnails. Null means no fetch has started yet; an empty list means a fetch is
        /// running or has failed.
        /// </summary>
        private static List<DocumentClassImageGenerator> loadedDocumentClasses;

        protected ScanEngineViewModelBase(
            StartPageNewViewModel startPageNewViewModel,
            IConfigurationService configService,
            IEventAggregator eventAggregator)
        {
            this.startPageNewViewModel = startPageNewViewModel;
            this.configurationService = configService;
            this.ToggleCheckedStateOfSelectedDocumentClasses = new DelegateCommand(OnToggleCheckedStateOfSelectedDocumentClasses);
            // The handler rebuilds the shared list whenever another view model publishes a new
            // server address.
            eventAggregator.GetEvent<QuickFieldsServerChangedEvent>().Subscribe(OnServerChanged);

            // The timer fires once after 5000 ms because AutoReset is false. The Tick handler
            // restarts it, so modification checks never overlap.
            this.refreshDocumentClassesTimer = new System.Timers.Timer(5000);
            this.refreshDocumentClassesTimer.AutoReset = false;
            this.refreshDocumentClassesTimer.Elapsed += this.refreshDocumentClassesTimer_Tick;
            this.refreshDocumentClassesTimer.Start();

            // The first instance starts the fetch on a thread-pool thread. Later instances build
            // their items straight from the cached generators, which may still be the empty list
            // while that fetch runs.
            if (ScanEngineViewModelBase.loadedDocumentClasses == null)
            {
                // Only the instance that starts the fetch has its list rebuilt when the fetch
                // finishes.
                Task.Run(() => this.CreateDocumentClassImageGenerators());
            }
            else
            {
                this.UpdateDocumentClassList();
            }
        }
        /// <summary>
        /// Placeholder images are created lazily on first need and then reused by every generator.
        /// </summary>
        private static BitmapSource loadingThumbnailImage;
        private static BitmapSource noDataThumbnailImage;
        private static BitmapSource errorThumbnailImage;
        private System.Timers.Timer refreshDocumentClassesTimer;

        private bool validated;
        /// <summary>
        /// Derived classes set this flag, and Validate copies it to the start page.
        /// </summary>
        public bool Validated
        {
            get { return this.validated; }
            protected set { this.SetProperty(ref validated, value); }
        }
        public ICommand ValidateCommand { get; protected set; }
        public ICommand ToggleCheckedStateOfSelectedDocumentClasses { get; private set; }
        public ObservableCollectionEx<DocumentClassItem> DocumentClasses { get; protected set; }
        /// <summary>
        /// Computed properties with no notification of their own; UpdateDocumentClassList raises
        /// their change events after replacing the collection.
        /// </summary>
        public bool NoDocumentClasses => this.DocumentClasses == null || this.DocumentClasses.Count == 0;
        public bool LoadedDocumentClasses => ScanEngineViewModelBase.loadedDocumentClasses != null;

        protected StartPageNewViewModel startPageNewViewModel;
        /// <summary>
        /// Overrides can recompute Validated before calling this base method, which is the step
        /// that copies the flag to the start page.
        /// </summary>
        public virtual void Validate(object param = null)
        {
            this.startPageNewViewModel.Validated = this.Validated;
        }

        /// <summary>
        /// Holds one configuration and its thumbnail. Instances live in the static list and are
        /// shared by the DocumentClassItem wrappers of every view model instance.
        /// </summary>
        public sealed class DocumentClassImageGenerator : BindableBase
        {
            public DocumentClassImageGenerator(ConfigurationItem configItem, IConfigurationService configService)
            {
                Configuration = configItem;
                this.configService = configService;
                // Generators are built on a worker thread during a fetch, so the placeholder has
                // to be assigned through the dispatcher.
                LoadDefaultThumbnail();
            }

            /// <summary>
            /// Gets the <see cref="ConfigurationItem"/> being generated.
            /// </summary>
            internal ConfigurationItem Configuration { get; private set; }

            private BitmapSource thumb;
            public BitmapSource Thumbnail
            {
                get { return thumb; }
                set { SetProperty(ref thumb, value); }
            }

            private readonly IConfigurationService configService;

            /// <summary>
            /// On the UI thread it assigns the shared loading image. From any other thread it
            /// re-invokes itself on the UI thread, where the second call takes the first branch.
            /// </summary>
            private void LoadDefaultThumbnail()
            {
                try
                {
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        // The loading image is built only once, on the UI thread, and then reused
                        // for every generator.
                        if (loadingThumbnailImage == null)
                        {
                            loadingThumbnailImage = CreateThumbnail(Resources.LoadingSampleImage);
                        }
                        Thumbnail = loadingThumbnailImage;
                    }
                    else
                    {
                        // Invoke is synchronous, so the placeholder is in place before the
                        // constructor returns.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                             {
                                 LoadDefaultThumbnail();
                             }));
                    }

                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            }

            /// <summary>
            /// Loads the image of the given <see cref="ConfigurationItem"/>.
            /// </summary>
            /// <remarks>
            /// This method cannot run on the main UI thread.
            /// </remarks>
            internal void LoadSampleImage()
            {
                // Every path leaves bitmap as the decoded sample, the no-data placeholder or the
                // error placeholder. The result is then assigned to Thumbnail on the UI thread.
                BitmapImage bitmap = null;
                try
                {
                    // .Result blocks the calling thread until the service returns. A faulted task
                    // surfaces as an AggregateException, which the catch below handles.
                    byte[] imageData = this.configService.GetItemSampleImageThumbanil(this.Configuration).Result;

                    if (imageData != null)
                    {
                        // Set properties.
                        // Force the bitmap to load right now so we can dispose the stream.
                        using (MemoryStream ms = new MemoryStream(imageData))
                        {
                            bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.StreamSource = ms;
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.EndInit();
                            // Freezing lets the UI thread use a bitmap that was built on this
                            // worker thread.
                            bitmap.Freeze();
                        }
                    }
                    else
                    {
                        if (noDataThumbnailImage == null)
                        {
                            noDataThumbnailImage = CreateThumbnail(Resources.NoSampleImageData);
                        }
                        // CreateThumbnail returns a BitmapImage, so the cast holds. If that call
                        // failed, the field is still null and null is assigned.
                        bitmap = (BitmapImage)noDataThumbnailImage;
                    }
                }
                catch (Exception ex)
                {
                    if (errorThumbnailImage == null)
                    {
                        errorThumbnailImage = CreateThumbnail(Resources.SampleImageLoadError);
                    }
                    bitmap = (BitmapImage)errorThumbnailImage;
                    ex.HandleApplicationException();
                }

                // Invoke waits until the UI thread has set the property, so DocumentClassItem
                // handlers receive the change on the UI thread.
                Application.Current.Dispatcher.Invoke(() => Thumbnail = bitmap);
            }

            /// <summary>
            /// Renders the text to a 150x195 PNG in memory and decodes it back as a frozen WPF
            /// bitmap of the same size. Returns null after reporting any failure.
            /// </summary>
            private BitmapImage CreateThumbnail(string text)
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        System.Drawing.Image thumbnailImg = CreateTextThumbnailImage(text);
                        thumbnailImg.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

                        // Rewinds after Save so the decoder reads the PNG from its start.
                        memoryStream.Position = 0;
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.StreamSource = memoryStream;
                        bitmap.DecodePixelWidth = 150;
                        bitmap.DecodePixelHeight = 195;
                        // OnLoad reads the whole stream during EndInit, so returning from inside
                        // the using block still yields a complete bitmap.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        bitmap.Freeze();
                        return bitmap;
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
                return null;
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage(
                "Microsoft.Reliability",
                "CA2000:DisposeObjectsBeforeLosingScope",
                Justification = "Resource disposal is not required for POD object.")]
            private System.Drawing.Image CreateTextThumbnailImage(string text)
            {
                // Draws black text centred on a white 150x195 bitmap. The Graphics is disposed in
                // the finally block, while the bitmap itself is handed to the caller.
                System.Drawing.Graphics g = null;
                System.Drawing.Image img = null;
                try
                {
                    int imageWidth = 150;
                    int imageHeight = 195;
                    img = new System.Drawing.Bitmap(imageWidth, imageHeight);
                    g = System.Drawing.Graphics.FromImage(img);
                    using (System.Drawing.Font font = new System.Drawing.Font("Segoe UI", 9))
                    {
                        g.Clear(System.Drawing.Color.White);
                        // Wraps the text at 130 pixels (the image width minus 20), so the measured
                        // box is at most that wide and its height grows with the number of lines.
                        System.Drawing.SizeF textSize = g.MeasureString(text, font, imageWidth - 20, System.Drawing.StringFormat.GenericDefault);
                        // Centres the measured box; for example, a 100x30 box lands at (25, 82.5).
                        System.Drawing.PointF textPointF = new System.Drawing.PointF((imageWidth - textSize.Width) / 2, (imageHeight - textSize.Height) / 2);
                        // Centre alignment also centres each wrapped line within that box.
                        System.Drawing.StringFormat drawFormat = new System.Drawing.StringFormat() { Alignment = System.Drawing.StringAlignment.Center };
                        g.DrawString(text, font, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(textPointF, textSize), drawFormat);
                        g.Save();
                    }
                }
                finally
                {
                    g?.Dispose();
                }
                return img;
            }
        }

        /// <summary>
        /// Per-instance view of a shared generator: holds the row's Include and IsSelected state
        /// and mirrors the generator's Thumbnail.
        /// </summary>
        public sealed class DocumentClassItem : BindableBase
        {
            public DocumentClassItem(
                ConfigurationItem configItem,
                DocumentClassImageGenerator imageGenerator)
            {
                Configuration = configItem;
                this.imageGenerator = imageGenerator;
                this.imageGenerator.PropertyChanged += imageGenerator_PropertyChanged;

                // Copies the current thumbnail, which stays the placeholder until a sample arrives
                // and the handler below updates it.
                Thumbnail = imageGenerator.Thumbnail;

                // Flipping Include raises PropertyChanged, which the owning view model handles to
                // keep at most one row included.
                ToggleIncludedCommand = new DelegateCommand(() => Include = !Include);
            }

            private bool isSelected;
            private bool include;
            private BitmapSource thumb;
            private DocumentClassImageGenerator imageGenerator;

            /// <summary>
            /// Gets the <see cref="ConfigurationItem"/> being represented.
            /// </summary>
            internal ConfigurationItem Configuration { get; private set; }

            public string Name { get { return this.Configuration.Name; } }
            public string Description { get { return this.Configuration.Description; } }
            /// <summary>
            /// LastModified is converted to local time for display.
            /// </summary>
            public DateTime ModificationDate { get { return this.Configuration.LastModified.ToLocalTime(); } }
            public bool Include
            {
                get { return this.include; }
                set { this.SetProperty(ref this.include, value); }
            }
            public bool IsSelected
            {
                get { return this.isSelected; }
                set { this.SetProperty(ref this.isSelected, value); }
            }
            public BitmapSource Thumbnail
            {
                get { return this.thumb; }
                set { this.SetProperty(ref this.thumb, value); }
            }
            /// <summary>
            /// Always starts from the last-modified text. A non-empty Description wraps it, with
            /// the description format receiving the description and that text as its two arguments.
            /// </summary>
            public string Summary
            {
                get
                {
                    string summary = string.Format(Resources.DocumentClass_LastModified, ModificationDate);
                    if (!string.IsNullOrEmpty(Description))
                    {
                        summary = string.Format(Resources.DocumentClass_Description, Description, summary);
                    }
                    return summary;
                }
            }

            public DelegateCommand ToggleIncludedCommand { get; private set; }

            private void imageGenerator_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // nameof(this.Thumbnail) yields "Thumbnail", which matches the generator's
                // property of the same name.
                if (e.PropertyName == nameof(this.Thumbnail))
                {
                    Thumbnail = this.imageGenerator.Thumbnail;
                }
            }
        }

        /// <summary>
        /// Walks from the start page's workspace to its engine's property bag. Returns null when
        /// any link is null, the key is absent or the lookup throws, so a stored null and a missing
        /// key look the same.
        /// </summary>
        protected object GetWorkspaceScanEngineProperty(string propertyName)
        {
            try
            {
                if (this.startPageNewViewModel != null
                    && this.startPageNewViewModel.Workspace != null
                    && this.startPageNewViewModel.Workspace.Engine != null
                    && this.startPageNewViewModel.Workspace.Engine.Properties.ContainsKey(propertyName))
                {
                    return this.startPageNewViewModel.Workspace.Engine.Properties[propertyName];
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            return null;
        }

        /// <summary>
        /// Overwrites an existing key or adds a new one. When the workspace or engine is missing,
        /// the value is dropped without error.
        /// </summary>
        protected void SetWorkspaceScanEngineProperty(string propertyName, object value)
        {
            try
            {
                if (this.startPageNewViewModel != null
                    && this.startPageNewViewModel.Workspace != null
                    && this.startPageNewViewModel.Workspace.Engine != null)
                {
                    if (this.startPageNewViewModel.Workspace.Engine.Properties.ContainsKey(propertyName))
                    {
                        this.startPageNewViewModel.Workspace.Engine.Properties[propertyName] = value;
                    }
                    else
                    {
                        this.startPageNewViewModel.Workspace.Engine.Properties.Add(propertyName, value);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #region INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Re-sends the included configurations each time the page is shown. If the list is not
        /// built yet, the workspace is left unchanged but Validate still runs.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (this.DocumentClasses != null)
            {
                var items = this.DocumentClasses.Where(item => item.Include).Select(item => item.Configuration);
                this.startPageNewViewModel.Workspace.SetProcessConfigurationItems(items);
            }

            this.Validate();
        }
        #endregion

        /// <summary>
        /// Replaces the workspace's process items with this item's configuration alone, or with an
        /// empty list when the item is null or not included, then revalidates.
        /// </summary>
        protected void OnUpdateDocumentClassSelection(DocumentClassItem documentClassItem)
        {
            try
            {
                IList<ConfigurationItem> selectedItems = new List<ConfigurationItem>();
                if (documentClassItem != null && documentClassItem.Include)
                {
                    selectedItems.Add(documentClassItem.Configuration);
                }
                this.startPageNewViewModel.Workspace.SetProcessConfigurationItems(selectedItems);
                this.Validate();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Applies one state to all selected rows: if any selected row is excluded they all become
        /// included, otherwise they all become excluded. For example, selected rows with Include
        /// true, false, true are all set to true.
        /// </summary>
        private void OnToggleCheckedStateOfSelectedDocumentClasses()
        {
            // The query is lazy and is enumerated again by the loop; IsSelected does not change
            // there, so both passes see the same rows.
            IEnumerable<DocumentClassItem> selectedItems = this.DocumentClasses.Where(item => item.IsSelected);
            // Computed once before the loop, so the target state does not shift as rows change.
            bool include = selectedItems.Any(item => !item.Include);
            foreach (DocumentClassItem item in selectedItems)
            {
                item.Include = include;
            }
        }

        /// <summary>
        /// Replaces the shared list before loading. Readers during the fetch see an empty list.
        /// A failure leaves it empty but not null, so later instances skip the fetch.
        /// </summary>
        private async Task CreateDocumentClassImageGenerators()
        {
            try
            {
                loadedDocumentClasses = new List<DocumentClassImageGenerator>();

                IList<ConfigurationItem> configs = await this.configurationService.GetConfigurationItemsAsync(QuickFields.Configuration.ConfigurationType.DocumentClass);

                List<DocumentClassImageGenerator> generators = new List<DocumentClassImageGenerator>();
                foreach (ConfigurationItem item in configs)
                {
                    generators.Add(this.CreateDocumentClassImageGenerator(item));
                }

                // Sorts by configuration name with culture-sensitive string comparison. If a name
                // is null, the comparison throws and the catch below leaves the empty list in
                // place.
                generators.Sort((name1, name2) => name1.Configuration.Name.CompareTo(name2.Configuration.Name));
                loadedDocumentClasses = generators;

                // Thumbnail loading is started but not awaited, so the list is built next with
                // placeholders that update as each sample arrives.
                this.LoadThumbnails();

                // Only this instance's list is rebuilt here; other instances keep theirs until
                // their own reload.
                this.UpdateDocumentClassList();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Loads samples on a background task with at most two service calls running at once. The
        /// static field is read only when the task starts.
        /// </summary>
        private void LoadThumbnails()
        {
            Task.Run(() =>
            {
                ParallelOptions options = new ParallelOptions();
                options.MaxDegreeOfParallelism = 2;
                Parallel.ForEach(loadedDocumentClasses, options, dc => { dc.LoadSampleImage(); });
            });
        }

        private DocumentClassImageGenerator CreateDocumentClassImageGenerator(ConfigurationItem item)
        {
            return new DocumentClassImageGenerator(item, this.configurationService);
        }

        #region Private Methods

        private bool updatingDocumentClasses;
        /// <summary>
        /// Keeps at most one row included. Checking a row clears all others and sends that row's
        /// configuration to the workspace; unchecking a row sends an empty selection.
        /// </summary>
        private void DocumentClassItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DocumentClassItem.Include) && !this.updatingDocumentClasses)
            {
                DocumentClassItem itemChanged = (DocumentClassItem)sender;

                // Setting the other rows' Include re-enters this handler, and the flag makes those
                // nested calls do nothing. As a result, only the outer call updates the workspace.
                this.updatingDocumentClasses = true;

                if (itemChanged.Include)
                {
                    // If the user checked this box, make all other items unchecked. Only one document class allowed at a time.
                    foreach (DocumentClassItem item in this.DocumentClasses)
                    {
                        if (item != itemChanged)
                        {
                            item.Include = false;
                        }
                    }

                    // Notify that document class selection changed
                    this.OnUpdateDocumentClassSelection(itemChanged);
                }
                else
                {
                    // Notify that document class selection cleared
                    this.OnUpdateDocumentClassSelection(null);
                }

                this.updatingDocumentClasses = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread because it replaces a bound collection and attaches handlers. It
        /// builds fresh items from the shared generators, so Include and IsSelected start false
        /// after every reload.
        /// </summary>
        private void UpdateDocumentClassList()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                List<DocumentClassItem> docClassList = new List<DocumentClassItem>();
                foreach (var item in loadedDocumentClasses)
                {
                    var docClassItem = new DocumentClassItem(item.Configuration, item);
                    docClassItem.PropertyChanged += DocumentClassItem_PropertyChanged;
                    docClassList.Add(docClassItem);
                }
                // DocumentClasses has a plain auto-property setter, so the three notifications
                // below are what tell bindings about the new list.
                this.DocumentClasses = new ObservableCollectionEx<DocumentClassItem>(docClassList);
                OnPropertyChanged(nameof(DocumentClasses));
                OnPropertyChanged(nameof(LoadedDocumentClasses));
                OnPropertyChanged(nameof(NoDocumentClasses));
            });
        }

        /// <summary>
        /// async void because it is an event handler; the reload catches its own exceptions.
        /// </summary>
        private async void OnServerChanged(string newAddress)
        {
            await this.CreateDocumentClassImageGenerators();
        }

        private void refreshDocumentClassesTimer_Tick(object sender, EventArgs e)
        {
            // Blocks the timer thread until the check completes, and the timer restarts only after
            // that. If the check throws, the timer is still restarted and polling continues.
            try
            {
                // When the service reports a change, the reload runs on the thread pool. This tick
                // then restarts the timer without waiting for the reload to finish.
                if (this.configurationService.IsDocumentClassesModified().Result)
                {
                    Task.Run(() => this.CreateDocumentClassImageGenerators());
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
            finally
            {
                this.refreshDocumentClassesTimer.Start();
            }
        }

        #endregion
    }
}
