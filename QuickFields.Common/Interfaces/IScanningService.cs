using System;
using System.Threading.Tasks;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Scans with the capture engine of the open configuration (015 ScanningService): starts and
    /// stops it, scans single pages, reads and writes the engine's properties and shows its dialogs.
    /// The pages and documents it scans are published as scan events.
    /// </summary>
    public interface IScanningService
    {
        bool IsScanning { get; }

        event EventHandler<bool> IsScanningChanged;

        void LoadConfiguration(ScanEngineConfiguration engine);

        ScannerType GetCurrentScannerType();

        void StartScanning();

        void StopScanning();

        /// <summary>
        /// Scans one page for the batch; null when none arrived.
        /// </summary>
        Task<Page> ScanSinglePageAsync(string batchID);

        object GetScannerProperty(string name);

        void SetScannerProperty(string name, object value);

        /// <summary>
        /// Reads a property of an engine of the given type (not necessarily the loaded one).
        /// </summary>
        object GetPhysicalScannerProperty(ScannerType scannerType, string name);

        void ShowPhysicalScannerSetupDialog();

        void ShowPhysicalScannerSettingsDialog();

        void ShowPhysicalScannerAdvancedSettingsDialog();
    }
}
