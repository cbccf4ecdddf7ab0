/*
 * Lets the user pick a scan engine and edit the paper source, paper size and color settings, which
 * are stored as scan engine properties on the workspace shared with the parent start page. The
 * engine names come from a list built once in the constructor, and two of its entries depend on
 * registry and file checks. Choosing a name looks up its ScannerType and queries that scanner on a
 * worker thread for the sources, sizes and color formats it supports. The query then replaces the
 * three option collections on the UI dispatcher and records the engine type on the workspace.
 * Validate combines the current settings with the workspace's processing configuration items into
 * Validated, and the supportsPaperSizeStrings flag set by the query decides which workspace
 * property PaperSize uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    /// <summary>  
    /// The StartPageFromScanner view model
    /// </summary>
    public class StartPageFromScannerViewModel : ScanEngineViewModelBase
    {
        readonly IScanningService scanService;

        /// <summary>
        /// Converts the stored enum to display text; an unset property gives an empty string rather
        /// than null, which Validate treats as missing. The setter converts the text back and
        /// stores it as an int.
        /// </summary>
        public string PaperSource
        {
            get
            {
                string paperSource = null;
                var prop = this.GetWorkspaceScanEngineProperty("PAPERSOURCE");
                if (prop != null)
                    paperSource = ScanningEnumConverter.GetPaperSourceString((PaperSources)prop);
                return paperSource ?? string.Empty;
            }
            set
            {
                this.SetWorkspaceScanEngineProperty("PAPERSOURCE", (int)ScanningEnumConverter.GetPaperSourceEnum(value));
            }
        }

        public string PaperSize
        {
            get
            {
                string paperSize = null;
                object prop = null;
                // supportsPaperSizeStrings is only set once an engine has been queried, so before
                // that it is false and the enum property is used. On that path the setter stores
                // the size as a long, while source and color are stored as int.
                if (supportsPaperSizeStrings)
                {
                    prop = this.GetWorkspaceScanEngineProperty("PAPERSIZESTRING");
                    paperSize = prop as string;
                }
                else
                {
                    prop = this.GetWorkspaceScanEngineProperty("PAPERSIZE");
                    if (prop != null)
                        paperSize = ScanningEnumConverter.GetPaperSizeString((PaperSizes)prop);
                }
                
                return paperSize ?? string.Empty;
            }
            set
            {
                if (supportsPaperSizeStrings)
                    this.SetWorkspaceScanEngineProperty("PAPERSIZESTRING", value);
                else
                    this.SetWorkspaceScanEngineProperty("PAPERSIZE", (long)ScanningEnumConverter.GetPaperSizeEnum(value));
            }
        }

        public string Color
        {
            get
            {
                string color = null;
                var prop = this.GetWorkspaceScanEngineProperty("COLORFORMAT");
                if (prop != null)
                    color = ScanningEnumConverter.GetColorString((ScanColorDepths)prop);
                return color ?? string.Empty;
            }
            set
            {
                this.SetWorkspaceScanEngineProperty("COLORFORMAT", (int)ScanningEnumConverter.GetColorEnum(value));
            }
        }

        /// <summary>
        /// Builds a new collection on every read, in the order of availableEngineAndNames, so the
        /// placeholder name comes first.
        /// </summary>
        public ObservableCollection<string> AvailableScanEngines
        {
            get
            {
                ObservableCollection<string> temp = new ObservableCollection<string>();
                foreach (var item in availableEngineAndNames)
                {
                    temp.Add(item.Value);
                }
                return temp;
            }
        }
        
        private string selectedEngine;
        public string SelectedScanEngine
        {
            get
            {
                return selectedEngine;
            }
            set
            {
                // Only a changed name starts engine initialization. Validate runs as soon as the
                // background query has been started, so it may see the previous option lists.
                if (selectedEngine != value)
                {
                    this.selectedEngine = value;
                    InitializeEngine(selectedEngine);
                    this.Validate(null);
                }
            }
        }

        /// <summary>
        /// Names are matched back to their types by value in InitializeEngine, so if two entries
        /// had the same name, the first one would win.
        /// </summary>
        List<KeyValuePair<ScannerType, string>> availableEngineAndNames = new List<KeyValuePair<ScannerType, string>>();

        private ObservableCollection<string> paperSources;
        public ObservableCollection<string> PaperSources
        {
            get { return this.paperSources; }
            private set { base.SetProperty(ref paperSources, value, "PaperSources"); }
        }

        private ObservableCollection<string> paperSizes;
        public ObservableCollection<string> PaperSizes
        {
            get { return this.paperSizes; }
            private set { base.SetProperty(ref paperSizes, value, "PaperSizes"); }
        }

        private ObservableCollection<string> colors;
        public ObservableCollection<string> Colors
        {
            get { return this.colors; }
            private set { base.SetProperty(ref colors, value, "Colors"); }
        }

        public bool IsInitializing { get; set; }


        public StartPageFromScannerViewModel(StartPageNewViewModel startPageNewViewModel, IScanningService scanningService, IEventAggregator eventAggregator, IConfigurationService configService)
            : base(startPageNewViewModel, configService, eventAggregator)
        {
            this.scanService = scanningService;
            this.ValidateCommand = new DelegateCommand<object>(this.Validate);

            // The engine list is filled only here, so AvailableScanEngines does not change after
            // construction.
            InitializeAvailableEngines();
        }

        /// <summary>
        /// True when the last engine queried reported its paper sizes as strings through
        /// PAPERSIZESSTRINGS.
        /// </summary>
        private bool supportsPaperSizeStrings;

        /// <summary>
        /// With a null param every setting must be non-empty. With any other param, a setting is
        /// required only when its option list has entries. For example, if PaperSizes is empty and
        /// PaperSize is "", the check passes with a param but fails without one.
        /// </summary>
        public override void Validate(object param = null)
        {
            try
            {
                bool valid = true;

                // At least one processing configuration item must exist. The parent clears these
                // items each time its option changes.
                valid &= this.startPageNewViewModel.Workspace.GetProcessingConfigurationItems().Count > 0;

                if (param == null)
                {
                    valid &= !string.IsNullOrEmpty(this.PaperSource);
                    valid &= !string.IsNullOrEmpty(this.PaperSize);
                    valid &= !string.IsNullOrEmpty(this.Color);
                }
                else
                {
                    if (this.PaperSources.Count > 0)
                        valid &= !string.IsNullOrEmpty(this.PaperSource);
                    if (this.PaperSizes.Count > 0)
                        valid &= !string.IsNullOrEmpty(this.PaperSize);
                    if (this.Colors.Count > 0)
                        valid &= !string.IsNullOrEmpty(this.Color);
                }
              
                // The placeholder engine name never counts as a valid choice.
                valid &= this.selectedEngine != Resources.EngineChoose;

                this.Validated = valid;
                base.Validate(null);
            }
            catch (Exception ex) { ex.HandleApplicationException(); }

        }

        #region Scan Engine

        /// <summary>
        /// A name that matches no entry leaves the type as Custom, which clears the option lists.
        /// The query is started with Task.Run and not awaited, so the setter returns right away.
        /// </summary>
        private void InitializeEngine(string selectedEngine)
        {
            IsInitializing = true;

            ScannerType type = ScannerType.Custom;
            foreach (var item in availableEngineAndNames)
            {
                if (item.Value == selectedEngine)
                {
                    type = item.Key;
                    break;
                }
            }
            Task.Run(() =>
            {
                this.InitializeScanEngineAsync(type);
            });
        }

        /// <summary>
        /// Runs on a thread-pool thread. Dispatcher.Invoke blocks until the collections have been
        /// replaced on the UI thread. Failures are shown to the user through DisplayUIException.
        /// </summary>
        private void InitializeScanEngineAsync(ScannerType scannerType)
        {
            try
            {
                // Custom is the placeholder choice, so the lists are emptied and the scanner is
                // not queried.
                if (scannerType == ScannerType.Custom)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        this.PaperSources = new ObservableCollection<string>();
                        this.PaperSizes = new ObservableCollection<string>();
                        this.Colors = new ObservableCollection<string>();
                    });
                }
                else
                {
                    PaperSources ps = (PaperSources)this.scanService.GetPhysicalScannerProperty(scannerType, "PAPERSOURCES");
                    ScanColorDepths colorDepth = (ScanColorDepths)this.scanService.GetPhysicalScannerProperty(scannerType, "COLORFORMATS");

                    List<string> paperSizeList = new List<string>();
                    // The string-based size list is preferred, and the PAPERSIZES enum is used
                    // only when this property is null. The flag records which one was used so that
                    // PaperSize reads and writes the matching workspace property.
                    var prop = this.scanService.GetPhysicalScannerProperty(scannerType, "PAPERSIZESSTRINGS");
                    if (prop != null)
                    {
                        this.supportsPaperSizeStrings = true;
                        paperSizeList.AddRange(ScanningEnumConverter.GetPaperSizes(prop));
                    }
                    else
                    {
                        this.supportsPaperSizeStrings = false;
                        PaperSizes ps2 = (PaperSizes)this.scanService.GetPhysicalScannerProperty(scannerType, "PAPERSIZES");
                        paperSizeList.AddRange(ScanningEnumConverter.GetPaperSizes(ps2));
                    }
                    

                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        this.PaperSources = new ObservableCollection<string>(ScanningEnumConverter.GetPaperSources(ps));
                        this.PaperSizes = new ObservableCollection<string>(paperSizeList);
                        this.Colors = new ObservableCollection<string>(ScanningEnumConverter.GetColors(colorDepth));
                    });
                }

                // The engine type is written after the lists have been replaced, for Custom as
                // well.
                this.startPageNewViewModel.Workspace.Engine.Type = scannerType;
                
            }
            catch (Exception ex) { ex.DisplayUIException(); }

        }

        /// <summary>
        /// The order is the placeholder, then ScanConnect and Kofax only if installed, then WIA and
        /// TWAIN always. For example, with neither of the first two engines installed, the list is
        /// the placeholder, WIA and TWAIN. If an exception occurs, any entries added before it stay
        /// in the list.
        /// </summary>
        private void InitializeAvailableEngines()
        {
            try
            {
                availableEngineAndNames.Add(new KeyValuePair<ScannerType, string>(ScannerType.Custom, Resources.EngineChoose));

                if (IsScanConnectInstalled())
                    availableEngineAndNames.Add(new KeyValuePair<ScannerType, string>(ScannerType.ObnevioScanConnect, Resources.EngineScanConnect));
                if (IsKofaxInstalled())
                    availableEngineAndNames.Add(new KeyValuePair<ScannerType, string>(ScannerType.Kofax, Resources.EngineKofax));

                availableEngineAndNames.Add(new KeyValuePair<ScannerType, string>(ScannerType.WindowsImageAcquisition, Resources.EngineWIA));
                availableEngineAndNames.Add(new KeyValuePair<ScannerType, string>(ScannerType.TWAIN, Resources.EngineTWAIN));

            }
            catch (Exception ex) { ex.HandleApplicationException(); }

        }

        private bool IsKofaxInstalled()
        {
            return IsEngineRegistered("KSCAN.KscanCtrl.1");
        }

        private bool IsScanConnectInstalled()
        {
            // ScanConnect counts as installed only when its ProgID is registered and PIXDFLTN.DLL
            // exists in the Windows system folder.
            if (IsEngineRegistered("ScanConnect81.BPEngineEx.1") && File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\PIXDFLTN.DLL"))
                return true; ;
            return false;
        }

        /// <summary>
        /// A ProgID counts as registered when a subkey with that name opens under
        /// HKEY_CLASSES_ROOT. The key is closed at once, and any error is reported and treated as
        /// not registered.
        /// </summary>
        private bool IsEngineRegistered(string progID)
        {
            try
            {
                Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(progID);
                if (registryKey != null)
                {
                    registryKey.Close();
                    return true;
                }
            }
            catch (Exception ex) { ex.HandleApplicationException(); }
            return false;
        }
        #endregion
    }
}
