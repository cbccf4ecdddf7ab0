/*
 * Exposes a scanner's paper size, paper source and color format as bindable strings, converting
 * between the scanning service's raw property values and display text through
 * ScanningEnumConverter. The getters and setters read or write the scanner through the service on
 * every access, so nothing is cached here. The constructor starts a background query of the
 * supported options, which are then published as collections on the UI thread. The
 * supportsPaperSizeStrings flag, set by that query, decides which of two scanner properties
 * PaperSize uses. Failures go to HandleScanningException, and getters then return an empty string.
 */
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    public class GeneralScannerViewModel : ScanEngineBaseViewModel
    {
        /// <summary>
        /// Keys passed to GetScannerProperty and SetScannerProperty: the singular names address the
        /// current setting, the plural names the supported set.
        /// </summary>
        private const string Prop_PaperSizeStrings = "PAPERSIZESSTRINGS";
        private const string Prop_PaperSizeString = "PAPERSIZESTRING";
        private const string Prop_PaperSize = "PAPERSIZE";
        private const string Prop_PaperSizes = "PAPERSIZES";
        private const string Prop_PaperSource = "PAPERSOURCE";
        private const string Prop_PaperSources = "PAPERSOURCES";
        private const string Prop_ColorFormats = "COLORFORMATS";
        private const string Prop_ColorFormat = "COLORFORMAT";

        private ObservableCollection<string> colors;        //Colors supported by scanner
        private ObservableCollection<string> paperSources;  //Paper sources supported by scanner
        private ObservableCollection<string> paperSizes;    //Paper sizes supported by scanner

        private readonly IScanningService scanningService;
        /// <summary>
        /// Written by the background initialization and read by PaperSize. Until initialization
        /// finishes, PaperSize uses the enum-based property.
        /// </summary>
        private bool supportsPaperSizeStrings = false;      //Does scanner support TWAINDirect terms (e.g. Pixma)

        public string PaperSize
        {
            get
            {
                try
                {
                    // Scanners that report paper sizes as strings are read as text; otherwise the
                    // enum value is converted to a display string.
                    if (supportsPaperSizeStrings)
                        return scanningService.GetScannerProperty(Prop_PaperSizeString) as string;
                    else
                        return ScanningEnumConverter.GetPaperSizeString((PaperSizes)scanningService.GetScannerProperty(Prop_PaperSize));
                }
                catch (Exception e)
                {
                    e.HandleScanningException();
                }
                // Reached only after the exception has been handled, so bindings get an empty
                // string instead of an exception.
                return string.Empty;
            }
            set
            {
                try
                {
                    if (supportsPaperSizeStrings)
                        scanningService.SetScannerProperty(Prop_PaperSizeString, value);
                    else
                        scanningService.SetScannerProperty(Prop_PaperSize, (long)ScanningEnumConverter.GetPaperSizeEnum(value));
                }
                catch (Exception e)
                {
                    e.HandleScanningException();
                }
            }
        }

        public string PaperSource
        {
            get
            {
                try
                {
                    return ScanningEnumConverter.GetPaperSourceString((PaperSources)scanningService.GetScannerProperty(Prop_PaperSource));
                }
                catch (Exception e)
                {
                    e.HandleScanningException();
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    // The display string is mapped back to its enum and sent to the scanner as an
                    // int, so the next get re-reads the device's actual value.
                    scanningService.SetScannerProperty(Prop_PaperSource, (int)ScanningEnumConverter.GetPaperSourceEnum(value));
                }
                catch (Exception e)
                {
                    e.HandleScanningException();
                }
            }
        }

        public string ColorFormat
        {
            get
            {
                try
                {
                    return ScanningEnumConverter.GetColorString((ScanColorDepths)scanningService
                       .GetScannerProperty(Prop_ColorFormat));
                }
                catch (Exception e)
                {
                    e.HandleScanningException();
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    scanningService.SetScannerProperty(Prop_ColorFormat, (int)ScanningEnumConverter.GetColorEnum(value));
                }
                catch (Exception e)
                {
                    e.HandleScanningException();
                }
            }
        }

        public ObservableCollection<string> PaperSourceOptions
        {
            get { return paperSources; }
            // Collections are replaced whole through SetProperty rather than mutated, so bindings
            // are notified of each new instance.
            private set { SetProperty(ref paperSources, value); }
        }

        public ObservableCollection<string> ColorOptions
        {
            get { return colors; }
            private set { SetProperty(ref colors, value); }
        }

        public ObservableCollection<string> PaperSizeOptions
        {
            get { return paperSizes; }
            private set { SetProperty(ref paperSizes, value); }
        }

        public GeneralScannerViewModel(IScanningService scanningService, ScannerViewModel scannerViewModel) : base(scanningService, scannerViewModel)
        {
            this.scanningService = scanningService;

            // Construct Commands
            ShowSettingsCommand = new DelegateCommand(ShowSettings);

            // Fire-and-forget, so the constructor returns before any option lists exist and the
            // three Options properties stay null until the dispatcher callback runs. Exceptions
            // are caught inside InitializeScannerAsync.
            Task.Run(() =>
            {
                InitializeScannerAsync();
            });
        }

        /// <summary>
        /// Initializes the scanner settings based on the scanner's capabilities. This method queries the scanner for supported options including paper sources, paper sizes, and color formats. 
        /// Due to scan performance issues, this is intended to run as a background task.
        /// </summary>
        private void InitializeScannerAsync()
        {
            PaperSources paperSource;
            List<string> paperSizeList;
            ScanColorDepths colors;

            try
            {
                paperSource = (PaperSources)scanningService.GetScannerProperty(Prop_PaperSources);
                colors = (ScanColorDepths)scanningService.GetScannerProperty(Prop_ColorFormats);

                paperSizeList = new List<string>();
                // A null result is taken to mean the scanner has no string paper sizes, and the
                // enum-based PaperSizes property is queried instead.
                object paperSizesStrings = scanningService.GetScannerProperty(Prop_PaperSizeStrings);
                if (paperSizesStrings != null)
                {
                    supportsPaperSizeStrings = true;
                    paperSizeList.AddRange(ScanningEnumConverter.GetPaperSizes(paperSizesStrings));
                }
                else
                {
                    supportsPaperSizeStrings = false;
                    PaperSizes paperSizes = (PaperSizes)scanningService.GetScannerProperty(Prop_PaperSizes);
                    paperSizeList.AddRange(ScanningEnumConverter.GetPaperSizes(paperSizes));
                }

                // Scan widget requires that this is run on the UI thread
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    PaperSourceOptions = new ObservableCollection<string>(ScanningEnumConverter.GetPaperSources(paperSource));
                    PaperSizeOptions = new ObservableCollection<string>(paperSizeList);
                    ColorOptions = new ObservableCollection<string>(ScanningEnumConverter.GetColors(colors));

                    // PaperSize is re-raised because its getter may now read a different scanner
                    // property, since supportsPaperSizeStrings has just been set.
                    OnPropertyChanged(nameof(PaperSize));
                }));
            }
            catch (Exception e)
            {
                // A failure in any of the queries skips the dispatcher block, so none of the three
                // option lists is published.
                e.HandleScanningException();
            }
        }

        private void ShowSettings()
        {
            try
            {
                if (scanningService != null)
                {
                    // The device dialog can change settings outside this view model, so all three
                    // properties are raised afterwards to make bindings re-read them from the
                    // scanner.
                    scanningService.ShowPhysicalScannerSettingsDialog();

                    OnPropertyChanged(nameof(PaperSource));
                    OnPropertyChanged(nameof(PaperSize));
                    OnPropertyChanged(nameof(ColorFormat));                
                }
            }
            catch (Exception e)
            {
                // Uses the application-level handler rather than the scanning one used by the
                // properties.
                e.HandleApplicationException();
            }
        }

    }
}
