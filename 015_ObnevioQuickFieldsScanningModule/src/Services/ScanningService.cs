using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.ScanningModule.Services
{
    /// <summary>
    /// Scans with the capture engine of the open configuration. The engine's pages and documents
    /// are published as PageScannedEvent and DocumentScannedEvent, framed by ScanningStartedEvent
    /// (with the current batch) and ScanningStoppedEvent; the processing service listens to them.
    /// </summary>
    public class ScanningService : IScanningService, IDisposable
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IBatchService batchService;
        private readonly ILFCEPostProcessingService postProcessingService;
        private readonly object engineLock = new object();
        private ScanEngine engine;
        private ScanEngineConfiguration configuration;
        private ScannerType scannerType;
        private bool isScanning;

        public ScanningService(IEventAggregator eventAggregator, IBatchService batchService, ILFCEPostProcessingService postProcessingService)
        {
            this.eventAggregator = eventAggregator;
            this.batchService = batchService;
            this.postProcessingService = postProcessingService;
        }

        public event EventHandler<bool> IsScanningChanged;

        public bool IsScanning
        {
            get { return isScanning; }
        }

        /// <summary>
        /// Replaces the engine with one of the configuration's type and gives it the configuration's
        /// property values. A type no engine exists for leaves no engine loaded.
        /// </summary>
        public void LoadConfiguration(ScanEngineConfiguration engineConfiguration)
        {
            lock (engineLock)
            {
                if (isScanning)
                {
                    StopScanning();
                }
                UnloadEngine();
                configuration = engineConfiguration;
                scannerType = engineConfiguration.Type;
                try
                {
                    var newEngine = ScanEngine.CreateEngine(scannerType, batchService, postProcessingService);
                    newEngine.Initialize();
                    foreach (KeyValuePair<string, object> property in engineConfiguration.Properties)
                    {
                        newEngine.SetProperty(property.Key, property.Value);
                    }
                    newEngine.ScanningStarted += OnEngineStarted;
                    newEngine.ScanningStopped += OnEngineStopped;
                    newEngine.ErrorReported += OnEngineError;
                    newEngine.NewPage += OnNewPage;
                    newEngine.NewDocument += OnNewDocument;
                    engine = newEngine;
                }
                catch (Exception ex)
                {
                    ex.HandleScanningException();
                    return;
                }
            }
            eventAggregator.GetEvent<ScanEngineLoadedEvent>().Publish(scannerType);
        }

        public ScannerType GetCurrentScannerType()
        {
            return scannerType;
        }

        /// <summary>
        /// Starts the engine on the current batch; IsScanning is true once the engine accepted the
        /// start.
        /// </summary>
        public void StartScanning()
        {
            ScanEngine current = engine;
            if (current == null || isScanning)
            {
                return;
            }
            try
            {
                eventAggregator.GetEvent<ScanningStartedEvent>().Publish(batchService.CurrentBatchID);
                SetIsScanning(true);
                current.Start();
            }
            catch (Exception ex)
            {
                SetIsScanning(false);
                ex.HandleScanningException();
                eventAggregator.GetEvent<ScanningStoppedEvent>().Publish(null);
            }
        }

        public void StopScanning()
        {
            ScanEngine current = engine;
            if (current != null)
            {
                current.Stop();
            }
        }

        /// <summary>
        /// Scans one page for the batch (for example to replace a page); it is not published.
        /// </summary>
        public async Task<Page> ScanSinglePageAsync(string batchID)
        {
            ScanEngine current = engine;
            if (current == null || isScanning)
            {
                return null;
            }
            Page page = await current.ScanSinglePageAsync();
            if (page != null)
            {
                page.BatchID = batchID;
            }
            return page;
        }

        public object GetScannerProperty(string name)
        {
            ScanEngine current = engine;
            return current == null ? null : current.GetProperty(name);
        }

        /// <summary>
        /// Sets a property of the engine and of the loaded configuration (a workspace save writes
        /// that one).
        /// </summary>
        public void SetScannerProperty(string name, object value)
        {
            ScanEngine current = engine;
            if (current != null)
            {
                current.SetProperty(name, value);
                configuration.Properties[name] = value;
            }
        }

        /// <summary>
        /// Reads a property of an engine of the given type: the loaded one, or a new one made for the
        /// reading.
        /// </summary>
        public object GetPhysicalScannerProperty(ScannerType type, string name)
        {
            ScanEngine current = engine;
            if (current != null && type == scannerType)
            {
                return current.GetProperty(name);
            }
            using (ScanEngine other = ScanEngine.CreateEngine(type, batchService, postProcessingService))
            {
                other.Initialize();
                return other.GetProperty(name);
            }
        }

        public void ShowPhysicalScannerSetupDialog()
        {
            engine?.ShowScannerSetupDialog();
            KeepEngineProperties();
        }

        public void ShowPhysicalScannerSettingsDialog()
        {
            engine?.ShowSettingsDialog();
            KeepEngineProperties();
        }

        public void ShowPhysicalScannerAdvancedSettingsDialog()
        {
            engine?.ShowAdvancedSettingsDialog();
            KeepEngineProperties();
        }

        /// <summary>
        /// The engine's own dialogs change its properties directly; the loaded configuration takes
        /// them all, so a workspace save writes them.
        /// </summary>
        private void KeepEngineProperties()
        {
            ScanEngine current = engine;
            if (current != null)
            {
                foreach (KeyValuePair<string, object> property in current.GetProperties())
                {
                    configuration.Properties[property.Key] = property.Value;
                }
            }
        }

        public void Dispose()
        {
            lock (engineLock)
            {
                UnloadEngine();
            }
        }

        private void UnloadEngine()
        {
            if (engine != null)
            {
                engine.ScanningStarted -= OnEngineStarted;
                engine.ScanningStopped -= OnEngineStopped;
                engine.ErrorReported -= OnEngineError;
                engine.NewPage -= OnNewPage;
                engine.NewDocument -= OnNewDocument;
                engine.Dispose();
                engine = null;
            }
        }

        private void SetIsScanning(bool value)
        {
            if (isScanning != value)
            {
                isScanning = value;
                IsScanningChanged?.Invoke(this, value);
            }
        }

        private void OnEngineStarted(object sender, EventArgs e)
        {
            if (!((ScanEngine)sender).IsScanningSinglePage)
            {
                SetIsScanning(true);
            }
        }

        private void OnEngineStopped(object sender, EventArgs e)
        {
            if (!((ScanEngine)sender).IsScanningSinglePage)
            {
                SetIsScanning(false);
                eventAggregator.GetEvent<ScanningStoppedEvent>().Publish(null);
            }
        }

        private void OnEngineError(object sender, ScanEngine.EngineErrorEventArgs e)
        {
            new QuickFieldsException(e.Error).HandleScanningException();
        }

        private void OnNewPage(object sender, Page page)
        {
            eventAggregator.GetEvent<PageScannedEvent>().Publish(page);
        }

        private void OnNewDocument(object sender, Document document)
        {
            eventAggregator.GetEvent<DocumentScannedEvent>().Publish(document);
        }
    }
}
