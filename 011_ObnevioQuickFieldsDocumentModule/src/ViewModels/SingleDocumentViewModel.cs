/*
 * Drives the single-document view: it tracks which document and page are shown, which panes are
 * visible and the zoom level, and passes show, zoom and page-tool requests on through Prism
 * composite commands. The document to show arrives through the selection service's change event
 * and through Prism navigation callbacks, and both assign CurrentDocument. That setter rewires
 * document event handlers, picks a page and re-points the page tool composites. Page moves funnel
 * through ChangeCurrentPage, zoom changes go out through UpdateZoomCommand, and paging, thumbnails
 * and zoom field handling depend on CenterRegion's active view being a SingleDocumentView.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.DocumentModule.Views;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Unity;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// Kept in its region and reused for every navigation request, because KeepAlive and
    /// IsNavigationTarget both return true. As an IEventAggregatorProvider it hands out the
    /// aggregator it resolved from the container.
    /// </summary>
    public class SingleDocumentViewModel : BindableBase, IRegionMemberLifetime, IActiveAware, INavigationAware, IEventAggregatorProvider
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly IDocumentSelectionService selectionService;
        private readonly IUnityContainer unityContainer;
        /// <summary>
        /// Source of DocumentViewModel instances; selected documents are matched to them by
        /// comparing each view model's Document.
        /// </summary>
        private readonly DocumentListViewModel documentListViewModel;
        private readonly IOptionsService optionsService;
        /// <summary>
        /// Gates ShowDocumentInViewer: while false, requests to show the current document are
        /// dropped, not kept for later.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// The starting layout shows only the image pane.
        /// </summary>
        private bool showImagePane = true;
        private bool showTextPane = false;
        private bool showThumbnailsPane = false;
        private DocumentViewModel currentDocument;
        /// <summary>
        /// Current drop-down zoom; within this class only SetZoomValue writes it, and it sets
        /// updatingZoom around that write.
        /// </summary>
        private DocumentZoom zoomValue = new DocumentZoom(true, false, false);
        /// <summary>
        /// Percentage that the zoom-in and zoom-out scans compare the fixed steps against; it stays
        /// 100 until something sets ActualZoomValue.
        /// </summary>
        private double actualZoomValue = 100;
        private bool putFocusInPageTextBox;
        private bool putFocusOnDocument = false;
        /// <summary>
        /// Zoom choices for the drop-down, filled in the constructor and later edited by
        /// SetZoomValue, which appends new values and removes a replaced custom zoom.
        /// </summary>
        private List<DocumentZoom> availableZoomValues = new List<DocumentZoom>();
        /// <summary>
        /// True only while SetZoomValue writes zoomValue, so HandleZoomSelected ignores any
        /// drop-down selection change raised during that write instead of sending it back through
        /// UpdateZoomCommand.
        /// </summary>
        private bool updatingZoom = false;
        private string documentViewerFocusID;

        /// <summary>
        /// Resolves the event aggregator, region manager, selection service and options service
        /// from the given container and creates every command. It registers the local commands with
        /// the application-wide composite commands and keyboard gestures, builds the zoom list,
        /// applies its first entry, and subscribes to page refresh, zoom field, removal and storage
        /// events.
        /// </summary>
        public SingleDocumentViewModel(IUnityContainer unityContainer, DocumentListViewModel documentList)
        {
            // Set up interior services
            this.eventAggregator = unityContainer.Resolve<IEventAggregator>();
            this.regionManager = unityContainer.Resolve<IRegionManager>();
            this.selectionService = unityContainer.Resolve<IDocumentSelectionService>();
            this.optionsService = unityContainer.Resolve<IOptionsService>();
            // Every selection change goes to SelectionService_DocumentSelectionChanged, which
            // either swaps in the newly selected document or clears CurrentDocument.
            this.selectionService.DocumentSelectionChanged += new EventHandler<DocumentSelectionEventArgs>(this.SelectionService_DocumentSelectionChanged);

            // Set up local objects
            this.unityContainer = unityContainer;
            this.documentListViewModel = documentList;

            // Toggling never leaves both the image and text panes hidden. With the image shown and
            // the text hidden, toggling the image first shows the text and then hides the image;
            // with the image hidden it simply becomes visible. The second delegate reports the
            // pane's current visibility.
            this.ToggleImagePaneCommand = new DelegateCommandEx(
                () =>
                {
                    if (this.ShowImagePane == true)
                    {
                        // if trying to hide the image pane, but the text pane isn't being shown
                        // then force open the text pane.  We can't allow both panes to be hidden
                        if (this.ShowTextPane == false)
                            this.ShowTextPane = true;
                    }
                    this.ShowImagePane = !this.ShowImagePane;
                },
                () => this.ShowImagePane);
            // Mirror of the image toggle: hiding the text pane while the image pane is hidden
            // first shows the image pane.
            this.ToggleTextPaneCommand = new DelegateCommandEx(
                () =>
                {
                    if (this.ShowTextPane == true)
                    {
                        // if trying to hide the text pane, but the image pane isn't being shown
                        // then force open the image pane.  We can't allow both panes to be hidden
                        if (this.ShowImagePane == false)
                            this.ShowImagePane = true;
                    }
                    this.ShowTextPane = !this.ShowTextPane;
                },
                () => this.ShowTextPane);
            // The thumbnails pane is independent of the other two panes and may be hidden along
            // with either.
            this.ToggleThumbnailsPaneCommand = new DelegateCommandEx(
                () =>
                {
                    this.ShowThumbnailsPane = !this.ShowThumbnailsPane;                    
                },
                () => this.ShowThumbnailsPane);
            // The viewer reports a picked page through this command; DocumentViewerPageSelected
            // handles it without sending the document back to the viewer.
            this.PageSelectedCommand = new DelegateCommand<object>(this.DocumentViewerPageSelected);
            // Setting the flag to true and then to false gives two change notices in a row.
            // Because SetProperty notifies only on an actual change, the reset to false is what
            // lets the next request notify again.
            this.PutFocusInPageTextBoxCommand = new DelegateCommand(() =>
            {
                this.PutFocusInPageTextBox = true;
                this.PutFocusInPageTextBox = false;
            });
            // Same true-then-false pulse as PutFocusInPageTextBoxCommand, here for the document
            // focus flag.
            this.PutFocusOnDocumentCommand = new DelegateCommand(() =>
            {
                this.PutFocusOnDocument = true;
                this.PutFocusOnDocument = false;
            });
            // Invokes the callback the viewer passes once it has loaded; the parameter is called
            // directly, so it must not be null.
            this.DocumentViewerLoadedCommand = new DelegateCommand<Action>((callback) =>
            {
                callback();
            });

            // A Prism composite runs its registered children, so executing the global pane toggles
            // also runs this instance's toggles.
            GlobalCommands.ToggleDocumentImagePane.RegisterCommand(this.ToggleImagePaneCommand);
            GlobalCommands.ToggleDocumentTextPane.RegisterCommand(this.ToggleTextPaneCommand);
            GlobalCommands.ToggleDocumentThumbnailsPane.RegisterCommand(this.ToggleThumbnailsPaneCommand);

            this.EnterPageNumberCommand = new DelegateCommand<object>(this.OnEnterPageNumber);
            // The paging checks also require the single-document view to be active in
            // CenterRegion, which is why both navigation callbacks raise CanExecuteChanged on
            // these commands again.
            this.GoToPreviousPageCommand = new DelegateCommand(this.GoToPreviousPage, this.CanGoToPreviousPage);
            this.GoToNextPageCommand = new DelegateCommand(this.GoToNextPage, this.CanGoToNextPage);
            // The document-to-document commands are the global composite instances themselves, not
            // local commands registered into them.
            this.GoToNextDocumentCommand = GlobalCommands.GoToNextDocument;
            this.GoToPreviousDocumentCommand = GlobalCommands.GoToPreviousDocument;
            this.GoToNextErroneousDocumentCommand = GlobalCommands.GoToNextDocumentWithError;
            this.GoToPreviousErroneousDocumentCommand = GlobalCommands.GoToPreviousDocumentWithError;
            this.GoToThumbnailsCommand = new DelegateCommand(this.GoToThumbnails, this.CanGoToThumbnails);
            // ShowDocumentCommand and UpdateZoomCommand start with no registered commands;
            // whatever registers with them handles the show and zoom requests this class sends.
            this.ShowDocumentCommand = new CompositeCommand();
            this.UpdateZoomCommand = new QueuedCompositeCommand();
            this.ZoomInCommand = new DelegateCommand(this.ZoomIn, this.CanZoomIn);
            this.ZoomOutCommand = new DelegateCommand(this.ZoomOut, this.CanZoomOut);
            this.ZoomSelectedCommmand = new DelegateCommand<SelectionChangedEventArgs>(this.HandleZoomSelected);
            // Declares a Document gesture context and named key bindings; ZoomIn and
            // ZoomInAlternate share a label and differ only by Shift, as do the two zoom-out
            // entries.
            GestureService.Instance.RegisterContext("Document", Resources.Category_Document);
            GestureService.Instance.RegisterCommand("ViewPages", "Document", Resources.Document_ViewPages, Key.Escape, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("GoToPage", "Document", Resources.Document_GoToPage, Key.G, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("GoToPreviousPage", "Document", Resources.Document_GoToPreviousPage, Key.Up, ModifierKeys.Alt);
            GestureService.Instance.RegisterCommand("GoToNextPage", "Document", Resources.Document_GoToNextPage, Key.Down, ModifierKeys.Alt);
            GestureService.Instance.RegisterCommand("ZoomIn", "Document", Resources.Document_ZoomIn, Key.OemPlus, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("ZoomOut", "Document", Resources.Document_ZoomOut, Key.OemMinus, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("ZoomInAlternate", "Document", Resources.Document_ZoomIn, Key.OemPlus, ModifierKeys.Control | ModifierKeys.Shift);
            GestureService.Instance.RegisterCommand("ZoomOutAlternate", "Document", Resources.Document_ZoomOut, Key.OemMinus, ModifierKeys.Control | ModifierKeys.Shift);
            // Registered with the global paging and zoom composites, so executing those globals
            // runs this instance's commands.
            GlobalCommands.GoToNextPage.RegisterCommand(this.GoToNextPageCommand);
            GlobalCommands.GoToPreviousPage.RegisterCommand(this.GoToPreviousPageCommand);
            GlobalCommands.ZoomIn.RegisterCommand(this.ZoomInCommand);
            GlobalCommands.ZoomOut.RegisterCommand(this.ZoomOutCommand);

            // The page tool composites stay empty until a document is assigned; the
            // CurrentDocument setter re-points them at that document's commands on every change.
            this.RescanSelectedPageCommand = new CompositeCommand();
            this.RotateSelectedPagesCommand = new CompositeCommand();
            this.CreateDocumentFromSelectedPagesCommand = new CompositeCommand();
            this.SplitDocumentAtSelectedPageCommand = new CompositeCommand();
            this.DeleteSelectedPagesCommand = new CompositeCommand();
            this.CutSelectedPagesCommand = new CompositeCommand();
            this.PastePagesCommand = new CompositeCommand();


            // Set up the list of zoom values
            this.availableZoomValues.Add(new DocumentZoom(true, false, false));
            this.availableZoomValues.Add(new DocumentZoom(false, true, false));
            this.availableZoomValues.Add(new DocumentZoom(false, false, true));
            this.availableZoomValues.Add(new DocumentZoom(10));
            this.availableZoomValues.Add(new DocumentZoom(20));
            this.availableZoomValues.Add(new DocumentZoom(35));
            this.availableZoomValues.Add(new DocumentZoom(50));
            this.availableZoomValues.Add(new DocumentZoom(75));
            this.availableZoomValues.Add(new DocumentZoom(100));
            this.availableZoomValues.Add(new DocumentZoom(200));
            this.availableZoomValues.Add(new DocumentZoom(400));

            //This is broken into steps so we're sure that the current zoom is actually saved under the
            //UpdateZoomCommand property, and not default to 100% zoom.
            this.UpdateZoomCommand.Execute(this.availableZoomValues[0]);
            // Both removal and storage of a document go to OnDocumentRemoved, which leaves for the
            // thumbnails view when the document being shown is affected.
            this.eventAggregator.GetEvent<RefreshPagesEvent>().Subscribe(this.OnPagesRotated);
            this.eventAggregator.GetEvent<ZoomFieldGotFocusEvent>().Subscribe(this.OnZoomFieldGotFocus);
            this.eventAggregator.GetEvent<ZoomFieldLostFocusEvent>().Subscribe(this.OnZoomFieldLostFocus);
            this.eventAggregator.GetEvent<DocumentRemovedEvent>().Subscribe(this.OnDocumentRemoved);
            this.eventAggregator.GetEvent<DocumentStoredEvent>().Subscribe(this.OnDocumentRemoved);
        }

        /// <summary>
        /// Set through Prism's IActiveAware as the view becomes active or inactive. IsActiveChanged
        /// fires only when the value actually flips, so assigning the same value twice raises it
        /// once at most.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                var changed = this.isActive != value;
                this.isActive = value;
                if (changed && this.IsActiveChanged != null)
                    this.IsActiveChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// EnableZoom raises this with true and DisableZoom raises it with false.
        /// </summary>
        public event EventHandler<bool> ToggleZoomVisibility;

        public DelegateCommandEx ToggleImagePaneCommand { get; private set; }

        public DelegateCommandEx ToggleTextPaneCommand { get; private set; }

        public DelegateCommandEx ToggleThumbnailsPaneCommand { get; private set; }

        public DelegateCommand<object> PageSelectedCommand { get; private set; }

        public DelegateCommand<object> EnterPageNumberCommand { get; private set; }

        public DelegateCommand GoToPreviousPageCommand { get; private set; }

        public DelegateCommand GoToNextPageCommand { get; private set; }

        public DelegateCommand PutFocusInPageTextBoxCommand { get; private set; }

        public DelegateCommand PutFocusOnDocumentCommand { get; private set; }

        public CompositeCommand GoToNextDocumentCommand { get; private set; }

        public CompositeCommand GoToPreviousDocumentCommand { get; private set; }

        public CompositeCommand GoToNextErroneousDocumentCommand { get; private set; }

        public CompositeCommand GoToPreviousErroneousDocumentCommand { get; private set; }

        public DelegateCommand ZoomInCommand { get; private set; }

        public DelegateCommand ZoomOutCommand { get; private set; }

        public DelegateCommand<SelectionChangedEventArgs> ZoomSelectedCommmand { get; private set; }

        public DelegateCommand GoToThumbnailsCommand { get; private set; }

        /// <summary>
        /// Carries every show request made here; ShowDocumentInViewer and OnPagesRotated are its
        /// only callers in this class.
        /// </summary>
        public CompositeCommand ShowDocumentCommand { get; private set; }

        /// <summary>
        /// Every zoom request made in this class goes through this command: the constructor, the
        /// zoom buttons, the drop-down and both zoom field handlers.
        /// </summary>
        public QueuedCompositeCommand UpdateZoomCommand { get; private set; }

        ///<summary>
        ///Gets the command the page rescan tool buttons should be bound to.
        ///</summary>
        public CompositeCommand RescanSelectedPageCommand { get; private set; }

        /// <summary>
        /// Gets the command that the page rotate tool buttons should be bound to.
        /// </summary>
        public CompositeCommand RotateSelectedPagesCommand { get; private set; }

        ///<summary>
        ///Gets the command that the 'Create document from selected pages' tool buttons should be bound to.
        ///</summary>
        public CompositeCommand CreateDocumentFromSelectedPagesCommand { get; private set; }

        ///<summary>
        ///Gets the command that the 'Split document at selected pages' tool buttons should be bound to.
        ///</summary>
        public CompositeCommand SplitDocumentAtSelectedPageCommand { get; private set; }

        ///<summary>
        ///Gets the command that the 'Delete selected pages' tool buttons should be bound to.
        ///</summary>
        public CompositeCommand DeleteSelectedPagesCommand { get; private set; }

        ///<summary>
        ///Gets the command that the 'Cut selected pages' tool buttons should be bound to.
        ///</summary>
        public CompositeCommand CutSelectedPagesCommand { get; private set; }

        ///<summary>
        ///Gets the command that the 'Paste selected pages' tool buttons should be bound to.
        ///</summary>
        public CompositeCommand PastePagesCommand { get; private set; }

        /// <summary>
        /// Switching documents runs in a fixed order. It detaches handlers from the old document,
        /// stores the new one and makes sure it has a current page, then attaches handlers. It then
        /// refreshes the page number and viewer, re-evaluates paging and re-points the page tool
        /// composites. Any exception goes to HandleApplicationException instead of propagating.
        /// </summary>
        public DocumentViewModel CurrentDocument
        {
            get
            {
                return this.currentDocument;
            }
            set
            {
                try
                {
                    // Detaching before the swap stops page changes in a document that is no longer
                    // shown from refreshing this view.
                    if (this.currentDocument != null)
                    {
                        // Unsubscribe from the current document's changed notifications
                        this.currentDocument.PropertyChanged -= this.CurrentDocument_PropertyChanged;
                        this.currentDocument.Pages.CollectionChanged -= this.CurrentDocument_Pages_CollectionChanged;
                    }

                    this.SetProperty(ref this.currentDocument, value);

                    // Keeps the document's own current page if it has one, otherwise asks for page
                    // 1. ChangeCurrentPage does nothing when the document is null or already on
                    // that page, so this only assigns a page when none is set. It runs before the
                    // handlers are attached, so that assignment does not also reach
                    // CurrentDocument_PropertyChanged.
                    int pageNum = 1;
                    if (this.currentDocument != null && this.currentDocument.CurrentPage != null)
                        pageNum = this.currentDocument.CurrentPage.PageNumber;
                    this.ChangeCurrentPage(pageNum, true);

                    if (this.currentDocument != null)
                    {
                        this.currentDocument.PropertyChanged += this.CurrentDocument_PropertyChanged;
                        this.currentDocument.Pages.CollectionChanged += this.CurrentDocument_Pages_CollectionChanged;
                    }

                    // OnPropertyChanged CurentPageNumber because if CurrentDocument is null, 
                    // we won't want the textbox to display a 1 in it.
                    OnPropertyChanged("CurrentPageNumber");

                    // May repeat a show request already sent by ChangeCurrentPage above; it does
                    // nothing while the view is inactive.
                    ShowDocumentInViewer();

                    this.GoToNextPageCommand.RaiseCanExecuteChanged();
                    this.GoToPreviousPageCommand.RaiseCanExecuteChanged();

                    // Clearing every registration before adding the new document's commands means
                    // the tool composites never hold commands from two documents at once. With no
                    // document they hold none.
                    RescanSelectedPageCommand.UnregisterAllCommands();
                    RotateSelectedPagesCommand.UnregisterAllCommands();
                    CreateDocumentFromSelectedPagesCommand.UnregisterAllCommands();
                    SplitDocumentAtSelectedPageCommand.UnregisterAllCommands();
                    DeleteSelectedPagesCommand.UnregisterAllCommands();
                    CutSelectedPagesCommand.UnregisterAllCommands();
                    PastePagesCommand.UnregisterAllCommands();

                    if (currentDocument != null)
                    {
                        this.RescanSelectedPageCommand.RegisterCommand(currentDocument.RescanSelectedPageCommand);
                        this.RotateSelectedPagesCommand.RegisterCommand(currentDocument.RotateSelectedPagesCommand);
                        this.CreateDocumentFromSelectedPagesCommand.RegisterCommand(currentDocument.CreateDocumentFromSelectedPagesCommand);
                        this.SplitDocumentAtSelectedPageCommand.RegisterCommand(currentDocument.SplitDocumentAtSelectedPageCommand);
                        this.DeleteSelectedPagesCommand.RegisterCommand(currentDocument.DeleteSelectedPagesCommand);
                        this.CutSelectedPagesCommand.RegisterCommand(currentDocument.CutSelectedPagesCommand);
                        this.PastePagesCommand.RegisterCommand(currentDocument.PastePagesCommand);
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            }
        }

        public string DocumentViewerFocusID
        {
            get
            {
                return this.documentViewerFocusID;
            }
            set
            {
                this.SetProperty(ref this.documentViewerFocusID, value);
            }

        }

        public DelegateCommand<Action> DocumentViewerLoadedCommand { get; private set; }

        public bool PutFocusInPageTextBox
        {
            get
            {
                return this.putFocusInPageTextBox;
            }
            set
            {
                this.SetProperty(ref this.putFocusInPageTextBox, value);
            }
        }

        public bool PutFocusOnDocument
        {
            get
            {
                return this.putFocusOnDocument;
            }
            set
            {
                this.SetProperty(ref this.putFocusOnDocument, value);
            }
        }

        public IEventAggregator EventAggregator
        {
            get { return this.eventAggregator; }
        }

        public static string ViewerPanesRowName
        {
            get { return "ViewerPanesRow"; }
        }

        public static string ThumbnailPaneRowName
        {
            get { return "ThumbnailPaneRow"; }
        }

        public static string ImagePaneColumnName
        {
            get { return "ImagePaneColumn"; }
        }

        public static string TextPaneColumnName
        {
            get { return "TextPaneColumn"; }
        }

        /// <summary>
        /// Any change to the page collection sends a show request with refreshDocument set, not
        /// only a refresh of the current page.
        /// </summary>
        private void CurrentDocument_Pages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Tell the view that the document should update.
            this.ShowDocumentInViewer(true);
        }

        /// <summary>
        /// Reacts only to CurrentPage changes. A new page updates the page number and the paging
        /// buttons. If the page was cleared on a document that still has pages, page 1 is chosen,
        /// so such a document is not left without a current page. Other property changes are
        /// ignored.
        /// </summary>
        private void CurrentDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" && this.CurrentDocument != null)
            {
                if (this.CurrentDocument.CurrentPage != null)
                {
                    this.OnPropertyChanged("CurrentPageNumber");
                    this.GoToNextPageCommand.RaiseCanExecuteChanged();
                    this.GoToPreviousPageCommand.RaiseCanExecuteChanged();
                }
                else
                {
                    if (this.CurrentDocument.Pages.Count > 0)
                        this.ChangeCurrentPage(1, true);
                }
            }
        }

        /// <summary>
        /// Reads 1 when there is no document or no current page. Writes go through
        /// ChangeCurrentPage, which clamps the value and updates the viewer, so the result can
        /// differ from what was written: setting 9 on a 5-page document lands on page 5.
        /// </summary>
        public int CurrentPageNumber
        {
            get
            {
                if (this.currentDocument != null && this.currentDocument.CurrentPage != null)
                    return this.currentDocument.CurrentPage.PageNumber;
                else
                    return 1;
            }
            set
            {
                this.ChangeCurrentPage(value);
            }
        }

        public DocumentZoom ZoomValue
        {
            get
            {
                return this.zoomValue;
            }
        }

        /// <summary>
        /// Returns the list itself, so changes made by SetZoomValue are visible to readers; bound
        /// controls learn of them from the explicit AvailableZoomValues notice raised there.
        /// </summary>
        public IEnumerable<DocumentZoom> AvailableZoomValues
        {
            get
            {
                return this.availableZoomValues;
            }
        }

        /// <summary>
        /// Changing the actual zoom can change whether a step up or down exists, so both zoom
        /// commands re-check their CanExecute; at 400 no fixed step is higher and ZoomIn is
        /// disabled.
        /// </summary>
        public double ActualZoomValue
        {
            get
            {
                return this.actualZoomValue;
            }
            set
            {
                this.SetProperty(ref this.actualZoomValue, value);
                this.ZoomInCommand.RaiseCanExecuteChanged();
                this.ZoomOutCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Both this setter and the text pane setter also raise ShowImagePaneAndShowTextPane, which
        /// has no field of its own, and refresh the toggle command's checked state.
        /// </summary>
        public bool ShowImagePane
        {
            get
            {
                return this.showImagePane;
            }
            set
            {
                this.SetProperty(ref this.showImagePane, value);
                this.OnPropertyChanged("ShowImagePaneAndShowTextPane");
                this.ToggleImagePaneCommand.RaiseIsCheckedChanged();
            }
        }

        public bool ShowTextPane
        {
            get
            {
                return this.showTextPane;
            }
            set
            {
                this.SetProperty(ref this.showTextPane, value);
                this.OnPropertyChanged("ShowImagePaneAndShowTextPane");
                this.ToggleTextPaneCommand.RaiseIsCheckedChanged();
            }
        }

        public bool ShowThumbnailsPane
        {
            get
            {
                return this.showThumbnailsPane;
            }
            set
            {
                this.SetProperty(ref this.showThumbnailsPane, value);
                this.ToggleThumbnailsPaneCommand.RaiseIsCheckedChanged();
            }
        }

        /// <summary>
        /// True only when the image and text panes are both visible; its change notice comes from
        /// both pane setters.
        /// </summary>
        public bool ShowImagePaneAndShowTextPane
        {
            get
            {
                return this.ShowImagePane && this.ShowTextPane;
            }
        }

        /// <summary>
        /// Returning true keeps this instance in its region when it is deactivated, so the
        /// document, pane and zoom state survive navigating away and back.
        /// </summary>
        public bool KeepAlive
        {
            get { return true; }
        }

        /// <summary>
        /// Brings the view in line with the selection on arrival. If the first selected document
        /// differs from the current one, its view model is swapped in; otherwise the current
        /// document is sent to the viewer again. It then announces that the single-document view is
        /// showing and moves focus by the user option when the document changed or the navigation
        /// came from a view switch.
        /// </summary>
        public void OnNavigatedTo(NavigationContext context)
        {
            try
            {
                bool changingViews = false;
                // The is-check leaves changingViews false unless the parameter holds a bool.
                if (context.Parameters["ChangingView"] is bool)
                    changingViews = (bool)context.Parameters["ChangingView"];

                bool documentChanged = false;
                // Only the first selected document is considered; if no view model in the document
                // list wraps it, CurrentDocument becomes null.
                Document documentBeingSelected = this.selectionService.SelectedDocuments.FirstOrDefault();
                if (this.CurrentDocument == null || this.CurrentDocument.Document != documentBeingSelected)
                {
                    documentChanged = true;
                    DocumentViewModel documentViewToBeSelected = this.documentListViewModel.Documents.FirstOrDefault(d => d.Document == documentBeingSelected);
                    this.CurrentDocument = documentViewToBeSelected;
                }
                else
                {
                    this.ShowDocumentInViewer();
                }

                // Published before focus moves, with true for arriving; OnNavigatedFrom publishes
                // false.
                this.eventAggregator.GetEvent<DocumentViewChangedEvent>().Publish(new DocumentViewChangedEventArgs(true));

                if (this.CurrentDocument != null && (documentChanged || changingViews))
                {
                    string documentID = this.CurrentDocument.Document.ID;
                    // The focus path depends on the Revision option
                    // FocusBehaviorOnDocumentSelection, and values other than the three handled
                    // leave focus alone. The two field paths here end with a DocumentViewer_ entry
                    // that the paths in OnNavigatedFrom lack.
                    FocusBehaviorOnDocumentSelection focusBehaviorOption = optionsService.GetOption<FocusBehaviorOnDocumentSelection>("Revision", "FocusBehaviorOnDocumentSelection");
                    if (focusBehaviorOption == FocusBehaviorOnDocumentSelection.DefaultField)
                    {
                        FocusCoordinator.NavigateTo("Document.DefaultField", new string[] { "MetadataPane", "MetadataDocument_" + documentID, "FieldsTab", "FieldsLoaded_" + documentID, "DocumentViewer_" + documentID });
                    }
                    else if (focusBehaviorOption == FocusBehaviorOnDocumentSelection.CurrentField)
                    {
                        FocusCoordinator.NavigateTo("Document.CurrentField", new string[] { "MetadataPane", "MetadataDocument_" + documentID, "FieldsTab", "FieldsLoaded_" + documentID, "DocumentViewer_" + documentID });
                    }
                    else if (focusBehaviorOption == FocusBehaviorOnDocumentSelection.Rename)
                    {
                        FocusCoordinator.NavigateTo("Document.Rename", new string[] { "MetadataPane", "MetadataDocument_" + documentID });
                    }
                }
                

                // Refreshed last because their CanExecute checks read CenterRegion's active view,
                // which navigation changes.
                this.GoToThumbnailsCommand.RaiseCanExecuteChanged();
                this.GoToNextPageCommand.RaiseCanExecuteChanged();
                this.GoToPreviousPageCommand.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

        }

        /// <summary>
        /// Always true, so any navigation to this view reuses this instance instead of creating
        /// another.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext context)
        {
            return true;
        }

        /// <summary>
        /// On leaving, drops the current document if it no longer matches the selection and
        /// announces that the view is no longer showing. On a view switch it also clears the
        /// document and moves focus by the same option as OnNavigatedTo.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext context)
        {
            try
            {
                Document selectedDoc = this.selectionService.SelectedDocuments.FirstOrDefault();
                // With nothing selected it returns here, before publishing
                // DocumentViewChangedEvent or refreshing any command.
                if (selectedDoc == null)
                    return;

                if (this.CurrentDocument != null && this.CurrentDocument.Document != selectedDoc)
                    this.CurrentDocument = null;

                this.eventAggregator.GetEvent<DocumentViewChangedEvent>().Publish(new DocumentViewChangedEventArgs(false));

                bool changingViews = false;
                if (context.Parameters["ChangingView"] is bool)
                    changingViews = (bool)context.Parameters["ChangingView"];
                // Both conditions must hold; a view switch while the region no longer reports this
                // view as active leaves CurrentDocument and focus as they are.
                if (this.IsSingleDocumentMode() && changingViews)
                {
                    this.CurrentDocument = null; //this prevents issues with document map view being selected due to old highlighted document.
                    string documentID = selectedDoc.ID;
                    FocusBehaviorOnDocumentSelection focusBehaviorOption = optionsService.GetOption<FocusBehaviorOnDocumentSelection>("Revision", "FocusBehaviorOnDocumentSelection");
                    if (focusBehaviorOption == FocusBehaviorOnDocumentSelection.DefaultField)
                    {
                        FocusCoordinator.NavigateTo("Document.DefaultField", new string[] { "MetadataPane", "MetadataDocument_" + documentID, "FieldsTab", "FieldsLoaded_" + documentID });
                    }
                    else if (focusBehaviorOption == FocusBehaviorOnDocumentSelection.CurrentField)
                    {
                        FocusCoordinator.NavigateTo("Document.CurrentField", new string[] { "MetadataPane", "MetadataDocument_" + documentID, "FieldsTab", "FieldsLoaded_" + documentID });
                    }
                    else if (focusBehaviorOption == FocusBehaviorOnDocumentSelection.Rename)
                    {
                        FocusCoordinator.NavigateTo("Document.Rename", new string[] { "MetadataPane", "MetadataDocument_" + documentID });
                    }
                }

                this.GoToThumbnailsCommand.RaiseCanExecuteChanged();
                this.GoToNextPageCommand.RaiseCanExecuteChanged();
                this.GoToPreviousPageCommand.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Unboxes the page number sent by the viewer and passes false for updateDocumentViewer, so
        /// the viewer that reported the page gets no new show request; clamping, the page number
        /// notice and the paging buttons still apply.
        /// </summary>
        public void DocumentViewerPageSelected(object pageNumber)
        {
            this.ChangeCurrentPage((int)pageNumber, false);
        }

        /// <summary>
        /// DisableZoom and EnableZoom do nothing when no handler is attached to
        /// ToggleZoomVisibility.
        /// </summary>
        public void DisableZoom()
        {
            if (this.ToggleZoomVisibility != null)
                this.ToggleZoomVisibility(this, false);
        }

        public void EnableZoom()
        {
            if (this.ToggleZoomVisibility != null)
                this.ToggleZoomVisibility(this, true);
        }

        /// <summary>
        /// Selects a zoom in the drop-down, reusing the list entry with the same Percent when there
        /// is one, so the selected item is an item of the list. A custom entry other than the
        /// resulting zoom is removed, and a zoom with a new Percent is appended. Example: with a
        /// custom entry at Percent 130, a zoom at 150 removes it and is appended, while a zoom at
        /// 130 reuses it and leaves the list unchanged.
        /// </summary>
        public void SetZoomValue(DocumentZoom newZoom)
        {
            bool changedListOfValues = false;

            bool zoomExistsInList = false;
            foreach (DocumentZoom existingZoom in this.availableZoomValues)
            {
                if (existingZoom.Percent == newZoom.Percent)
                {
                    newZoom = existingZoom;
                    zoomExistsInList = true;
                    break;
                }
            }

            // If we are setting the custom zoom, replace the value from the list with the new custom zoom
            DocumentZoom currentCustomZoom = this.availableZoomValues.FirstOrDefault((z) => z.IsCustomZoom);
            if (currentCustomZoom != null && newZoom != null && currentCustomZoom != newZoom)
            {
                this.availableZoomValues.Remove(currentCustomZoom);
                changedListOfValues = true;
            }

            // If the given zoom value isn't already in the list, add it
            if (!zoomExistsInList)
            {
                this.availableZoomValues.Add(newZoom);
                changedListOfValues = true;
            }

            // Notify bound controls that the list changed
            if (changedListOfValues)
                this.OnPropertyChanged("AvailableZoomValues");

            // Update the zoomValue (drop-down) to the given new zoom value
            this.updatingZoom = true;
            this.SetProperty(ref this.zoomValue, newZoom);
            this.updatingZoom = false;

            this.ZoomInCommand.RaiseCanExecuteChanged();
            this.ZoomOutCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Sends the current document and page number to whatever handles ShowDocumentCommand, with
        /// the last argument fixed at 0; while the view is inactive the request is dropped.
        /// </summary>
        private void ShowDocumentInViewer(bool refreshDocument = false, bool refreshPage = false, bool isZooming = false)
        {
            if (this.IsActive)
            {
                this.ShowDocumentCommand.Execute(new ShowDocumentCommandArgs(CurrentDocument, this.CurrentPageNumber, refreshDocument, refreshPage, isZooming, 0));
            }
        }

        /// <summary>
        /// A document is shown only when exactly one is selected while this view is showing.
        /// Selecting several, clearing the selection or selecting while another view is active sets
        /// CurrentDocument to null.
        /// </summary>
        private void SelectionService_DocumentSelectionChanged(object sender, DocumentSelectionEventArgs e)
        {

            try
            {
                if (this.IsSingleDocumentMode() && e.SelectedDocuments.Count() == 1)
                {
                    Document firstSelectedDocument = e.SelectedDocuments.First();
                    DocumentViewModel selectedDocumentViewModel = this.documentListViewModel.Documents.FirstOrDefault(d => d.Document == firstSelectedDocument);
                    this.CurrentDocument = selectedDocumentViewModel;
                }
                else
                {
                    this.CurrentDocument = null;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #region Next/Previous page
        /// <summary>
        /// Parses as (mode &amp;&amp; document) ? comparison : false; on page 3 of 3, or without a
        /// document, it is false.
        /// </summary>
        private bool CanGoToNextPage()
        {
            return this.IsSingleDocumentMode() && this.CurrentDocument != null ? this.CurrentPageNumber < this.CurrentDocument.Pages.Count : false;
        }

        /// <summary>
        /// Incrementing goes through the CurrentPageNumber setter, so the move also updates the
        /// viewer and the paging buttons.
        /// </summary>
        private void GoToNextPage()
        {
            if (this.CurrentDocument != null)
                if (this.CurrentPageNumber < this.CurrentDocument.Pages.Count)
                    this.CurrentPageNumber++;
        }

        /// <summary>
        /// Mirror of CanGoToNextPage: false on page 1 or without a document.
        /// </summary>
        private bool CanGoToPreviousPage()
        {
            return this.IsSingleDocumentMode() && this.CurrentDocument != null ? this.CurrentPageNumber > 1 : false;
        }

        private void GoToPreviousPage()
        {
            if (this.CurrentDocument != null)
                if (this.CurrentPageNumber > 1)
                    this.CurrentPageNumber--;
        }
        #endregion

        /// <summary>
        /// Expects an object array holding the pressed Key first and the box text second; only
        /// Return acts, and text that doesn't parse as an integer is ignored. ChangeCurrentPage
        /// clamps the parsed value, so 0 lands on page 1. A missing or wrongly typed element throws
        /// inside the try and goes to HandleApplicationException.
        /// </summary>
        private void OnEnterPageNumber(object param)
        {
            try
            {
                object[] arguments = param as object[];
                if (arguments != null && (Key)arguments[0] == Key.Return)
                {
                    var pageNumberString = arguments[1] as string;
                    int pageNumber;
                    if (!string.IsNullOrEmpty(pageNumberString) && int.TryParse(pageNumberString, out pageNumber))
                    {
                        this.ChangeCurrentPage(pageNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Every page change in this class ends here. Without a document, or when the current page
        /// already has the requested number, it does nothing. Otherwise it clamps the number into 1
        /// to Pages.Count, looks up the page by PageNumber, and only when one is found notifies and
        /// refreshes. Example: on page 2 of 5, a request for 9 clamps to 5 and moves there, and a
        /// request for 2 returns at once.
        /// </summary>
        private void ChangeCurrentPage(int pageNum, bool updateDocumentViewer = true, bool isZooming = false)
        {
            try
            {
                if (this.CurrentDocument != null && (this.CurrentDocument.CurrentPage == null || this.CurrentDocument.CurrentPage.PageNumber != pageNum))
                {
                    // if the requested page num is invalid, set it to the closest valid value
                    if (pageNum < 1)
                        pageNum = 1;
                    // Clamping comes after the equality check, so asking for 9 while already on
                    // page 5 of 5 assigns page 5 again and repeats the notices. With no pages the
                    // number ends at 0, no page is found and nothing changes.
                    if (pageNum > this.CurrentDocument.Pages.Count)
                        pageNum = this.CurrentDocument.Pages.Count;

                    // Get the indicated page view model
                    PageViewModel newCurrentPage = this.CurrentDocument.Pages.FirstOrDefault(p => p.PageNumber == pageNum);
                    if (newCurrentPage != null)
                    {
                        // Change the current page
                        this.CurrentDocument.CurrentPage = newCurrentPage;

                        // notify
                        this.OnPropertyChanged("CurrentPageNumber");
                        // isZooming is passed on so that a page jump from a zoom field is flagged
                        // as zooming in the show request.
                        if (updateDocumentViewer)
                            this.ShowDocumentInViewer(isZooming: isZooming);
                        this.GoToNextPageCommand.RaiseCanExecuteChanged();
                        this.GoToPreviousPageCommand.RaiseCanExecuteChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #region Zooming
        /// <summary>
        /// Scans in list order for the first entry that is not custom and has a positive Percent
        /// above the actual zoom. Over the fixed percentage steps, an actual zoom of 60 gives 75,
        /// and 400 gives null, which disables ZoomIn.
        /// </summary>
        private DocumentZoom GetNextZoomInValue()
        {
            foreach (DocumentZoom zoom in this.AvailableZoomValues)
            {
                if (!zoom.IsCustomZoom && zoom.Percent > 0 && zoom.Percent > this.ActualZoomValue)
                {
                    return zoom;
                }
            }

            return null;
        }

        /// <summary>
        /// Enumerable.Reverse yields the entries back to front without changing the list, so this
        /// finds the largest qualifying step below the actual zoom; over the fixed steps, 60 gives
        /// 50 and 10 gives null.
        /// </summary>
        private DocumentZoom GetNextZoomOutValue()
        {
            foreach (DocumentZoom zoom in this.AvailableZoomValues.Reverse())
            {
                if (!zoom.IsCustomZoom && zoom.Percent > 0 && zoom.Percent < this.ActualZoomValue)
                {
                    return zoom;
                }
            }

            return null;
        }

        /// <summary>
        /// CanZoomIn and CanZoomOut run the same scans that ZoomIn and ZoomOut use, so a command is
        /// enabled exactly when a step exists; both are re-checked after ActualZoomValue or
        /// SetZoomValue changes.
        /// </summary>
        private bool CanZoomIn()
        {
            return this.GetNextZoomInValue() != null;
        }

        private void ZoomIn()
        {
            DocumentZoom zoomToZoomTo = this.GetNextZoomInValue();
            this.UpdateZoomCommand.Execute(zoomToZoomTo);
        }

        private bool CanZoomOut()
        {
            return GetNextZoomOutValue() != null;
        }

        private void ZoomOut()
        {
            DocumentZoom zoomToZoomTo = this.GetNextZoomOutValue();
            this.UpdateZoomCommand.Execute(zoomToZoomTo);
        }

        /// <summary>
        /// Passes a drop-down pick to UpdateZoomCommand unless nothing was added or updatingZoom is
        /// set; only the first added item is used.
        /// </summary>
        private void HandleZoomSelected(SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0 && this.updatingZoom == false)
            {
                this.UpdateZoomCommand.Execute((DocumentZoom)e.AddedItems[0]);
            }
        }
        #endregion

        /// <summary>
        /// Thumbnails are offered only while the single-document view is the active view in
        /// CenterRegion.
        /// </summary>
        private bool CanGoToThumbnails()
        {
            return this.IsSingleDocumentMode();
        }

        /// <summary>
        /// Passes ChangingView as true, which OnNavigatedFrom reads to clear the document and move
        /// focus.
        /// </summary>
        private void GoToThumbnails()
        {
            try
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("ChangingView", true);
                this.regionManager.RequestNavigate("CenterRegion", new Uri("DocumentsThumbnailView", UriKind.Relative), param);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Compares the exact runtime type of the first active view in CenterRegion with
        /// SingleDocumentView, so a subclass of that view does not count. Any exception while
        /// looking up the region reads as false, which turns off paging, thumbnails and the zoom
        /// field handlers.
        /// </summary>
        private bool IsSingleDocumentMode()
        {
            try
            {
                object activeRegion = this.regionManager.Regions["CenterRegion"].ActiveViews.FirstOrDefault();
                if (activeRegion != null)
                {
                    return activeRegion.GetType() == typeof(SingleDocumentView);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Matches by the Document instance, not by view model; on a match, GoToThumbnails runs
        /// synchronously on the application dispatcher.
        /// </summary>
        private void OnDocumentRemoved(Document document)
        {
            // If this single document was viewing the same document that just got removed (either by storing or just removing from connection) then navigate back to thumbnails view.
            if (this.currentDocument != null && document == this.currentDocument.Document)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.GoToThumbnails();
                }));
            }
        }

        /// <summary>
        /// The argument is ignored. A custom zoom is replaced by a new zoom built with the same
        /// constructor arguments as the first list entry; any other zoom is applied again as it is.
        /// </summary>
        private void OnZoomFieldLostFocus(object obj)
        {
            if (this.IsSingleDocumentMode())
            {
                this.UpdateZoomCommand.Execute(this.ZoomValue.IsCustomZoom ? new DocumentZoom(true, false, false) : this.ZoomValue);
            }
        }

        /// <summary>
        /// Jumps to the zoom field's page, then zooms onto its area. The page is checked against
        /// Document.PageCount here, while ChangeCurrentPage clamps against Pages.Count.
        /// </summary>
        private void OnZoomFieldGotFocus(ZoomField zoomField)
        {
            if (this.IsSingleDocumentMode())
            {
                // The page change happens only for a page number from 1 to PageCount.
                if (this.CurrentDocument != null && zoomField.Page > 0 && zoomField.Page <= this.CurrentDocument.Document.PageCount)
                {
                    // needed to ensure that we show the correct page when entering a
                    // zoom field that points to another page
                    this.ChangeCurrentPage(zoomField.Page, isZooming: true);
                }

                // Starts from the percentage constructor with 100, then takes the field's
                // fractions, page, colour and multiplier before it is sent out.
                var zoom = new DocumentZoom(100);
                zoom.TopFraction = zoomField.TopFraction;
                zoom.LeftFraction = zoomField.LeftFraction;
                zoom.HeightFraction = zoomField.HeightFraction;
                zoom.WidthFraction = zoomField.WidthFraction;
                zoom.ZoomField = zoomField;
                zoom.Page = zoomField.Page;
                // For a 32-bit value on a little-endian machine, index 3 holds the most
                // significant byte, so the value is read from high byte to low as alpha, red,
                // green and blue.
                var colorBytes = BitConverter.GetBytes(zoomField.Color);
                zoom.Color = System.Windows.Media.Color.FromArgb(colorBytes[3], colorBytes[2], colorBytes[1], colorBytes[0]);
                zoom.Multiplier = zoomField.ZoomMultiplier;

                this.UpdateZoomCommand.Execute(zoom);
            }
        }

        /// <summary>
        /// Acts only on a refresh for the shown document in single-document mode. Each listed page
        /// gets its own show request with refreshPage set and 90 as the last argument, where
        /// ShowDocumentInViewer passes 0. Unlike ShowDocumentInViewer, it does not check IsActive.
        /// </summary>
        private void OnPagesRotated(RefreshPagesArgs refreshArgs)
        {
            if (this.IsSingleDocumentMode() && this.CurrentDocument != null && this.CurrentDocument.Document == refreshArgs.Document)
            {
                foreach (int page in refreshArgs.Pages)
                {
                    this.ShowDocumentCommand.Execute(new ShowDocumentCommandArgs(CurrentDocument, page, false, true, false, 90));
                }
            }
        }
    }
}
