using System;
using System.Runtime.InteropServices;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.ScanningModule
{
    /// <summary>
    /// The engine calls that change its state: setting properties, starting a scan and scanning a
    /// single page.
    /// </summary>
    internal partial class ScanEngine
    {
        /// <summary>
        /// Sets the specified engine property
        /// </summary>
        /// <param name="name">The property name</param>
        /// <param name="value">The property value</param>
        public virtual void SetProperty(string name, object value)
        {
            if (engineObject != null && isInitialized)
            {
                lock (engineObject)
                {
                    try
                    {
                        engineObject[name] = value;
                    }
                    catch (COMException exception)
                    {
                        // As in GetProperty: after a reload the write is tried once more.
                        if (IsRestartableError(exception.ErrorCode) && ReloadEngine())
                        {
                            engineObject[name] = value;
                            return;
                        }
                        exception.HandleScanningException();
                    }
                }
            }
        }

        /// <summary>
        /// Starts the engine; the pages and documents arrive through the engine events.
        /// </summary>
        public void Start()
        {
            if (engineObject != null && isInitialized)
            {
                lock (engineObject)
                {
                    try
                    {
                        engineObject.SinglePage = false;
                        engineObject.StartEngine();
                    }
                    catch (COMException exception)
                    {
                        if (IsRestartableError(exception.ErrorCode) && ReloadEngine())
                        {
                            engineObject.SinglePage = false;
                            engineObject.StartEngine();
                            return;
                        }
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Scans one page and waits for it; null when none arrived in time.
        /// </summary>
        private Page ScanSinglePage()
        {
            if (engineObject == null || !isInitialized)
            {
                return null;
            }

            singlePage = null;
            isScanningSinglePage = true;
            try
            {
                lock (engineObject)
                {
                    engineObject.SinglePage = true;
                    engineObject.StartEngine();
                }
                return GetSinglePage();
            }
            finally
            {
                isScanningSinglePage = false;
                lock (engineObject)
                {
                    engineObject.SinglePage = false;
                }
            }
        }

        /// <summary>
        /// True while a single page is being scanned; the engine's start and stop events of that
        /// scan are not a scan of a batch.
        /// </summary>
        public bool IsScanningSinglePage
        {
            get { return isScanningSinglePage; }
        }
    }
}
