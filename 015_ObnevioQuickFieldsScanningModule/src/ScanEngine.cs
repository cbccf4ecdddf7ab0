/*
 * Wraps a licensed COM scanning engine, chosen by scanner type from a table of class IDs, and
 * turns its callbacks into .NET events that carry batch pages and documents. CreateEngine builds
 * the COM object and attaches the batch and post-processing services. Initialize must run before
 * most calls, because it starts the engine and subscribes this object to the engine's event
 * connection point. The engine then calls back through PageCreated, DocumentCreated and
 * ObjectCreated, which build Page and Document models with IDs from the batch service and raise
 * NewPage or NewDocument. In single-page mode a page is stored in a field instead, and
 * GetSinglePage polls for it. Calls that hit one of two restartable COM error codes release the
 * engine, then create and initialize a fresh one of the same type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ScanningModule.COM;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.QuickFields.ScanningModule
{
    internal partial class ScanEngine : _IBPEngineExEvents, IDisposable
    {
        // COM class IDs of the scanning engine for each scanner type
        private static readonly Dictionary<ScannerType, string> scanTypeCLSIDs;

        // Engine property names
        private const string Prop_Server = "SERVER";
        private const string Prop_Database = "DATABASE";
        private const string Prop_Username = "USERNAME";
        private const string Prop_UseSSL = "USESSL";
        private const string Prop_Password = "PASSWORD";
        private const string Prop_SaveLogin = "SAVELOGIN";
        private const string Prop_HasLoggedIn = "LOGGEDINONCE";
        private const string Prop_UseCloud = "USECLOUD";
        private const string Prop_UseLfds = "USELFDS";
        private const string Prop_SamlToken = "SAMLTOKEN";
        private const string Prop_SessionKey = "SESSIONKEY";

        /// <summary>
        /// Set by Initialize and cleared by ReloadEngine; GetProperties, GetProperty, Stop and the
        /// setup and advanced dialogs do nothing until it is true.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Set only by Dispose(true), so the partial release done during a reload does not block a
        /// later full dispose.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// When true, page callbacks store the page in singlePage instead of raising NewPage;
        /// GetSinglePage waits on that field.
        /// </summary>
        private bool isScanningSinglePage;
        private Page singlePage;

        // Scanning Engine COM interface
        private IBPEngineEx engineObject;
        // Event connection point for the scanning engine
        private IConnectionPoint engineEvents;
        public readonly ScannerType ScannerType;

        public event EventHandler ScanningStarted;
        public event EventHandler ScanningStopped;
        public event EventHandler<EngineErrorEventArgs> ErrorReported;
        public event EventHandler<Page> NewPage;
        public event EventHandler<Models.Document> NewDocument;

        public string OutputDirectory { get; set; }
        private IBatchService BatchService { get; set; }
        protected ILFCEPostProcessingService PostProcessingService { get; set; }

        static ScanEngine()
        {
            scanTypeCLSIDs = new Dictionary<ScannerType, string>();
            scanTypeCLSIDs.Add(ScannerType.Obnevio_Capture, "{2EDEFE4D-9E16-41AF-8385-B313BB234B32}");
            scanTypeCLSIDs.Add(ScannerType.TWAIN, "{71A16DA0-384F-4781-90B5-B0ADCBADC16B}");
            scanTypeCLSIDs.Add(ScannerType.WindowsImageAcquisition, "{6A7B6BFC-7034-4CB0-8DF3-63B637B7F920}");
            scanTypeCLSIDs.Add(ScannerType.ISIS, "{F64CBDCF-EA3E-456A-AAE9-2D6CABF5958F}");
            scanTypeCLSIDs.Add(ScannerType.Kofax, "{EB508653-50BD-4A13-8175-E4B096631B7B}");
            scanTypeCLSIDs.Add(ScannerType.Print_Capture, "{5275509F-5609-4C5F-BE1C-FC42BD050CE9}");
            // The folder import engine (its class ID is the one its stand-in is registered under).
            scanTypeCLSIDs.Add(ScannerType.UniversalCapture, "{0E6B4E3C-51D7-4C8B-9A0B-6F1C2D9E7A15}");
        }

        /// <summary>
        /// Protected so that instances come from CreateEngine, which also sets the services;
        /// OutputDirectory starts as the user's temp folder.
        /// </summary>
        protected ScanEngine(IBPEngineEx engine, ScannerType scannerType)
        {
            engineObject = engine;
            ScannerType = scannerType;

            OutputDirectory = Path.GetTempPath();
        }

        /// <summary>
        /// The finalizer path goes through the public Dispose, which releases the event
        /// subscription and the COM engine if a full dispose has not already run.
        /// </summary>
        ~ScanEngine()
        {
            Dispose();
        }

        /// <summary>
        /// Creates an instance of a ScanEngine of the specified type.
        /// </summary>
        /// <param name="scannerType">The type of ScanEngine to build</param>
        /// <param name="batchService">The batch service used to build batches</param>
        /// <param name="postProcessingService">The post processing service used to build batches after being verified by the user</param>
        /// <returns>The ScanEngine</returns>
        public static ScanEngine CreateEngine(ScannerType scannerType, IBatchService batchService, ILFCEPostProcessingService postProcessingService)
        {
            // Only types present in the static table are accepted; any other value throws
            // ArgumentException before any COM object is created.
            if(!scanTypeCLSIDs.ContainsKey(scannerType))
            {
                throw new ArgumentException(Resources.InvalidScanEngine, "scannerType");
            }

            var clsid = scanTypeCLSIDs[scannerType];
            // Obnevio_Capture gets its own subclass; every other type shares this base class and
            // differs only by the COM class ID.
            var engine = scannerType == ScannerType.Obnevio_Capture ? new ObnevioCaptureScanEngine(CreateEngine(clsid), scannerType)
                : new ScanEngine(CreateEngine(clsid), scannerType);

            engine.BatchService = batchService;
            engine.PostProcessingService = postProcessingService;

            return engine;
        }

        private static IBPEngineEx CreateEngine(string clsid)
        {
            // Parses the class ID string to a Guid, resolves the COM type registered for it, and
            // has LicensedCOMBuilder create the object as IBPEngineEx.
            return LicensedCOMBuilder.CreateObject<IBPEngineEx>(Type.GetTypeFromCLSID(Guid.Parse(clsid)));
        }

        /// <summary>
        /// Connection-point cookie from Advise; -1 means no subscription is active, and
        /// DisconnectEngine checks this before calling Unadvise.
        /// </summary>
        private int cookie = -1;

        public void Initialize()
        {
            if (engineObject != null && !isInitialized)
            {
                try
                {
                    // The culture is set best-effort: any exception from the engine here is
                    // ignored so that initialization continues.
                    engineObject.Culture = CultureInfo.CurrentUICulture.Name;
                }
                catch (Exception) { }
                engineObject.Initialize(0);

                var container = (IConnectionPointContainer)engineObject;
                var guid = typeof(_IBPEngineExEvents).GUID;
                // Finds the connection point for the _IBPEngineExEvents interface and advises this
                // object on it, so engine callbacks arrive at the event methods below; the cookie
                // is kept for Unadvise.
                container.FindConnectionPoint(ref guid, out engineEvents);
                engineEvents.Advise(this, out cookie);
                isInitialized = true;
            }
        }

        private void DisconnectEngine()
        {
            if (cookie != -1)
            {
                engineEvents.Unadvise(cookie);
            }
            if (engineEvents != null && Marshal.IsComObject(engineEvents))
            {
                Marshal.ReleaseComObject(engineEvents);
            }
            // Reset so that a second call, or a call after a reload, does not Unadvise a stale
            // cookie.
            cookie = -1;
        }

        #region Scanning Engine Interactions

        /// <summary>
        /// Gets the scanning engine properties
        /// </summary>
        /// <returns>A dictionary containing the properties and respective property values</returns>
        public IDictionary<string, object> GetProperties()
        {
            Dictionary<string, object> propertyDictionary = new Dictionary<string, object>();
            if (engineObject != null && isInitialized)
            {
                lock (engineObject)
                {
                    // Property names come back as an Array, and each one is read back through the
                    // indexer while the lock is held; a duplicate name would make Dictionary.Add
                    // throw.
                    foreach (string propName in (Array)engineObject.GetPropertyNames())
                    {
                        propertyDictionary.Add(propName, engineObject[propName]);
                    }
                }
            }
            return propertyDictionary;
        }

        /// <summary>
        /// Gets the specified engine property
        /// </summary>
        /// <param name="name">The property name</param>
        /// <returns>The property value</returns>
        public virtual object GetProperty(string name)
        {
            if (engineObject != null && isInitialized)
            {
                lock (engineObject)
                {
                    try
                    {
                        return engineObject[name];
                    }
                    catch (COMException exception)
                    {
                        // Retries the read once on a fresh engine; the retry sits outside the try,
                        // so a second COMException propagates to the caller.
                        if (IsRestartableError(exception.ErrorCode) && ReloadEngine())
                        {
                            return engineObject[name];
                        }
                        // Failures for the two paper size names skip HandleScanningException; in
                        // every case without a successful retry the method then reaches the null
                        // return, unless the handler throws.
                        if (name != "PAPERSIZESSTRINGS" && name != "PAPERSIZESTRING")
                        {
                            exception.HandleScanningException();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stops the engine from scanning in documents
        /// </summary>
        public void Stop()
        {
            if (engineObject != null && isInitialized)
            {
                lock (engineObject)
                {
                    try
                    {
                        engineObject.StopEngine();
                    }
                    catch (COMException exception)
                    {
                        // Only the two restartable error codes lead to a reload; other
                        // COMExceptions from StopEngine are caught and dropped.
                        if (IsRestartableError(exception.ErrorCode))
                        {
                            ReloadEngine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the scanner setup dialog
        /// </summary>
        public void ShowScannerSetupDialog()
        {
            if (engineObject != null && isInitialized)
            {
                engineObject.ShowDialog(DialogExTypeEnum.bpDialogExSetup, GetMainWindowHandle());
            }
        }

        /// <summary>
        /// Shows the settings dialog
        /// </summary>
        public void ShowSettingsDialog()
        {
            // Unlike the other dialogs, this one needs only an engine object, not a completed
            // Initialize.
            if (engineObject != null)
            {
                engineObject.ShowDialog(DialogExTypeEnum.bpDialogExOptions, GetMainWindowHandle());
            }
        }

        /// <summary>
        /// Shows the advanced settings dialog
        /// </summary>
        public void ShowAdvancedSettingsDialog()
        {
            if (engineObject != null && isInitialized)
            {
                engineObject.ShowDialog(DialogExTypeEnum.bpDialogExAdvancedOptions, GetMainWindowHandle());
            }
        }

        /// <summary>
        /// Scans in a single page and returns it.
        /// </summary>
        /// <returns>The scanned page</returns>
        public async Task<Page> ScanSinglePageAsync()
        {
            // Runs the synchronous ScanSinglePage on a thread-pool thread and awaits the page it
            // returns.
            return await Task.Run(() => ScanSinglePage());
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        #region Events

        /// <summary>
        /// Callback from the engine's event interface; raises ScanningStarted with null event args
        /// when there are subscribers.
        /// </summary>
        public void EngineStarted()
        {
            if (ScanningStarted != null)
            {
                ScanningStarted(this, null);
            }
        }

        public void EngineStopped()
        {
            if (ScanningStopped != null)
            {
                ScanningStopped(this, null);
            }
        }

        /// <summary>
        /// Forwards the engine's message and error number unchanged in an EngineErrorEventArgs.
        /// </summary>
        public void Error(string bstrMsg, int lErrorNumber)
        {
            if (ErrorReported != null)
            {
                ErrorReported(this, new EngineErrorEventArgs(bstrMsg, lErrorNumber));
            }
        }

        public virtual void Info(string bstrMsg, int msgType)
        {
        }

        public void Warning(string bstrMsg)
        {
        }

        public void PageCreated(IBPPageEx pBPPage)
        {
            // Exceptions raised while building the page go to HandleScanningException rather than
            // being thrown back into the COM engine.
            try
            {
                if (!isScanningSinglePage)
                {
                    if (NewPage != null)
                    {
                        NewPage(this, CreatePage(pBPPage));
                    }
                }
                else
                {
                    // Overwrites any page stored earlier; no NewPage event is raised in this mode.
                    singlePage = CreatePage(pBPPage);
                }
            }
            catch (Exception exception)
            {
                exception.HandleScanningException();
            }
        }

        public void DocumentCreated(IBPDocumentEx pBPDocument)
        {
            try
            {
                if (NewDocument != null)
                {
                    NewDocument(this, CreateDocument(pBPDocument));
                }
            }
            catch (Exception exception)
            {
                exception.HandleScanningException();
            }
        }

        public void OnHelp(DialogExTypeEnum bpDialog, object varContext)
        {

        }

        public void ObjectCreated(string objectXml)
        {
            try
            {
                // XML-based callback: the string becomes a batch item through the batch service. A
                // Page follows the same single-page rule as PageCreated, and anything else is cast
                // to Document, so an item of another type ends in the catch.
                var batchItem = objectXml.CreateBatchItem(BatchService);
                if (batchItem is Page)
                {
                    if (!isScanningSinglePage)
                    {
                        if (NewPage != null)
                        {
                            NewPage(this, (Page)batchItem);
                        }
                    }
                    else
                    {
                        singlePage = (Page)batchItem;
                    }
                }
                else
                {
                    if (NewDocument != null)
                    {
                        NewDocument(this, (Models.Document)batchItem);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.HandleScanningException();
            }
        }

        #endregion

        #region Helper Methods

        private Page CreatePage(IBPPageEx pBPPage)
        {
            // Each page gets a new item ID and the current batch ID from the batch service; any
            // part the engine reports as null leaves the matching file name unset.
            Page page = new Page { ID = BatchService.GenerateBatchItemID(), BatchID = BatchService.CurrentBatchID };
            IBPAnnotationFile annotation = pBPPage.Annotations;
            IBPImageFile image = pBPPage.Image;
            IBPLocFile location = pBPPage.Locations;
            IBPTextFile text = pBPPage.Text;
            IBPTokenManager tokens = pBPPage.GetTokenManager();

            page.PageNumber = pBPPage.GetPageNumber();
            if (annotation != null)
            {
                page.AnnotationFile = annotation.Filename;
            }
            if (image != null)
            {
                page.ImageFile = image.Filename;
            }
            if (location != null)
            {
                page.LocationFile = location.Filename;
            }
            if (text != null)
            {
                page.TextFile = text.Filename;
            }
            AddTokens(page, tokens);
            return page;
        }

        private Models.Document CreateDocument(IBPDocumentEx pBPDocument)
        {
            var document = Models.Document.CreateDocument(BatchService.CurrentBatchID, BatchService.GenerateBatchItemID());

            document.Name = pBPDocument.Name.Trim();
            document.ElectronicDocumentFile = pBPDocument.ElectronicFile;

            try
            {
                // GEODATA holds a path to a file whose bytes become the _GeoData_ token, with
                // GEOTEXT stored as _GeoText_. The file is deleted after it is read, and any
                // failure here is ignored so that the document is still built.
                string filepath = pBPDocument["GEODATA"];
                string geoText = pBPDocument["GEOTEXT"];

                if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
                {
                    document.AddToken("_GeoData_", File.ReadAllBytes(filepath), true);
                    document.AddToken("_GeoText_", geoText, true);
                    File.Delete(filepath);
                }
            }
            catch
            {
            }

            AddTokens(document, pBPDocument.GetTokenManager());

            int pageCount = pBPDocument.GetPageCount();
            // Engine page indices run from 1 to the page count inclusive; a count of 0 gives a
            // document with no pages.
            for (int i = 1; i <= pageCount; i++)
            {
                document.Pages.Add(CreatePage(pBPDocument.GetPage(i)));
            }

            return document;
        }

        private void AddTokens(BatchItem batchItem, IBPTokenManager tokens)
        {
            // Token indices are 0-based, and the count is read from the engine on every pass; each
            // token's name and value are added to the item.
            for (int i = 0; i < tokens.GetTokenCount(); i++)
            {
                IBPToken token = tokens.GetToken(i);
                batchItem.AddToken(token.Name, token.TokenValue, true);
            }
        }

        private bool IsRestartableError(int hresult)
        {
            // The two HRESULTs, written as signed ints, that are treated as a lost engine worth
            // recreating.
            return hresult == -2147023174 || hresult == -2147417851;
        }

        private bool ReloadEngine()
        {
            try
            {
                // Dispose(false) releases the event subscription and the COM object without
                // marking this instance disposed, so the engine can be replaced and initialized
                // again.
                Dispose(false);
                // Cleared because Initialize skips its work while the flag is true.
                isInitialized = false;
                engineObject = CreateEngine(scanTypeCLSIDs[ScannerType]);
                Initialize();
                return true;
            }
            catch (Exception ex)
            {
                ex.HandleScanningException();
            }

            return false;
        }

        private void Dispose(bool disposing)
        {
            // The full path (disposing true) runs once, guarded by isDisposed. The partial path
            // used by ReloadEngine is not guarded and can run any number of times.
            if (!disposing || !isDisposed)
            {
                if (disposing)
                {
                    isDisposed = true;
                }

                try
                {
                    DisconnectEngine();
                    if (engineObject != null)
                    {
                        if (Marshal.IsComObject(engineObject))
                        {
                            Marshal.ReleaseComObject(engineObject);
                        }
                        engineObject = null;
                    }
                    if (disposing)
                    {
                        // Finalization is suppressed only after a full dispose.
                        GC.SuppressFinalize(this);
                    }
                }
                catch (Exception exception)
                {
                    exception.HandleScanningException();
                }
            }
        }

        private int GetMainWindowHandle()
        {
            // Uses the current process's main window as the dialog owner, passed to the COM call
            // as a 32-bit int.
            return Process.GetCurrentProcess().MainWindowHandle.ToInt32();
        }

        private Page GetSinglePage()
        {
            var start = 0;
            // Polls every 50 ms until a page is stored or 10000 ms (200 waits) have passed, then
            // returns whatever is stored, which is null after a timeout.
            while (singlePage == null && start < 10000)
            {
                // Wait until page is loaded
                System.Threading.Thread.Sleep(50);
                start += 50;
            }
            return singlePage;
        }

        #endregion

        #region Event Classes

        /// <summary>
        /// Carries the engine's error text and number to ErrorReported handlers; both values are
        /// set only by the constructor.
        /// </summary>
        internal class EngineErrorEventArgs : EventArgs
        {
            public int ErrorNumber { get; private set; }
            public string Error { get; private set; }

            public EngineErrorEventArgs(string error, int errorNumber)
            {
                ErrorNumber = errorNumber;
                Error = error;
            }
        }
        #endregion
    }
}
