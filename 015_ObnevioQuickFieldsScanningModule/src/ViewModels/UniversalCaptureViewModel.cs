/*
 * Backs the Universal Capture ribbon by reading and writing scan engine settings by string key
 * through the inherited GetEngineProperty and SetEngineProperty, and exposes the search directory
 * and a file-type filter list for binding. The dropdown and the engine's PAGEFILTER value are kept
 * in step both ways: UpdateFilter selects the matching entry or appends a custom one, and setting
 * SelectedFilterIndex writes that entry's extensions back. UpdateFilter runs at construction, on
 * navigation and after the settings dialog closes with OK. The dialog is filled from engine values
 * and shown modally, and its values are saved only on OK. Most exceptions go to the shared
 * handlers and are not rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Forms;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Dialogs.UC;
using System.Linq;
using Obnevio.QuickFields.ExceptionHandling;
using System.Globalization;
using System.Windows;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// View Model for the Universal Capture ribbon
    /// </summary>
    public class UniversalCaptureViewModel : ScanEngineBaseViewModel, INavigationAware, IActiveAware
    {
        #region Properties

        /// <summary>
        /// Keys used to read and write engine settings through the inherited engine property
        /// methods.
        /// </summary>
        private const string Prop_SearchDirectory = "SEARCHDIRECTORY";
        private const string Prop_IncludeSubFolders = "INCLUDESUBFOLDERS";
        private const string Prop_PageFilter = "PAGEFILTER";
        private const string Prop_PageFilters = "PAGEFILTERS";
        private const string Prop_SearchDirectories = "SEARCHDIRECTORIES";
        private const string Prop_AddSearchDirectory = "ADDSEARCHDIRECTORY";
        private const string Prop_ShowExtended = "SHOWEXTENDED";
        private const string Prop_Presort = "PRESORT";
        private const string Prop_ImportPDF = "PDFIMPORT";
        private const string Prop_ImportPDFText = "PDFIMPORTTEXT";
        private const string Prop_ImportPDFImages = "PDFIMPORTIMAGES";
        private const string Prop_FlattenPDFFields = "PDFFLATTENFIELDS";
        private const string Prop_ImportPDFAnnotations = "PDFIMPORTANNOTS";
        private const string Prop_ImportPDFMonoImages = "PDFIMPORTMONOCHROME";
        private const string Prop_ImportPDFCustomDPI = "PDFIMAGEDPI";
        private const string Prop_ImportPDFUseCustomDPI = "PDFUSECUSTOMDPI";
        private const string Prop_ImportPDFEdoc = "PDFKEEPEDOC";
        private const string Prop_QueueLimit = "QUEUESIZE";
        private const string Prop_QueueReset = "QUEUERESET";
        private const string Prop_RemoveDrivePath = "REMOVEPATHDRIVE";
        private const string Prop_DeleteImages = "DELETEFILES";
        private const string Prop_MoveImagesTo = "MOVETOPATH";
        private const string Prop_ScanUntil = "SCANUNTIL";
        private const string Prop_ScanUntilTimeOut = "TIMEOUT";

        #endregion

        #region Properties
        /// <summary>
        /// Index of the selected entry in Filters. When UpdateFilter finds an existing match it
        /// sets this field directly, so SetFilter does not run and the engine value is not
        /// rewritten.
        /// </summary>
        private int currentFilterIndex = 0;

        public string Directory
        {
            get
            {
                // Gives null, not empty, when the engine value is not a string. string.Empty is
                // returned only when the lookup throws.
                try { return GetEngineProperty(Prop_SearchDirectory) as string; }
                catch (Exception ex) { ex.HandleScanningException(); }
                return string.Empty;
            }
            set
            {
                try
                {
                    // The change notification follows the write, so if SetEngineProperty throws,
                    // bindings are not told of a change.
                    SetEngineProperty(Prop_SearchDirectory, value);
                    OnPropertyChanged("Directory");
                }
                catch (Exception ex) { ex.HandleScanningException(); }
            }
        }
        public int SelectedFilterIndex
        {
            get { return this.currentFilterIndex; }

            set
            {
                // The index is stored even when it is out of range, but SetFilter ignores such
                // values. No change notification is raised here, so callers such as UpdateFilter
                // raise it themselves.
                this.currentFilterIndex = value;
                SetFilter(value);
            }
        }
        /// <summary>
        /// Holds the four built-in entries from the constructor, plus at most one custom entry that
        /// UpdateFilter adds at the end.
        /// </summary>
        public ObservableCollection<UniversalCaptureFilter> Filters { get; set; }

        #endregion

        #region ICommand

        public ICommand OpenFolderBrowserCommand { get; private set; }

        #endregion

        #region Constructors

        public UniversalCaptureViewModel(IScanningService scanningService, ScannerViewModel scannerViewModel)
            : base(scanningService, scannerViewModel)
        {
            // ShowSettingsCommand is not declared in this class and comes from the base view
            // model. Here it opens the setup dialog.
            ShowSettingsCommand = new DelegateCommand(ShowSettings);
            OpenFolderBrowserCommand = new DelegateCommand(OnOpenFolderBrowser);
            // The all-files entry must stay last. UpdateFilter compares the last entry's Name with
            // Resources.AllFilesFilter to tell whether a custom entry is already present.
            Filters = new ObservableCollection<UniversalCaptureFilter> {
                new UniversalCaptureFilter(Resources.ImageFilesFilter, "*.jpg;*.jpeg;*.tif;*.tiff;*.png;*.gif;*.bmp"),
                new UniversalCaptureFilter(Resources.PDFFilesFilter, "*.pdf"),
                new UniversalCaptureFilter(Resources.OfficeFilesFilter, "*.docx;*.doc;*.xlsx;*.xls"),
                new UniversalCaptureFilter(Resources.AllFilesFilter, "*.*") };

            // Selects the entry that matches the engine's current page filter, or adds a custom
            // entry if none matches.
            UpdateFilter();
        }

        #endregion

        #region INavigationAware

        /// <summary>
        /// Each navigation to the view re-syncs the dropdown with the engine and refreshes the
        /// Directory and index bindings.
        /// </summary>
        protected override void OnNavigatedTo()
        {
            UpdateFilter();
            OnPropertyChanged("Directory");
            OnPropertyChanged("SelectedFilterIndex");
        }

        #endregion

        #region Action Handlers

        private void OnOpenFolderBrowser()
        {
            try
            {
                using (var dlg = new FolderBrowserDialog())
                {
                    dlg.Description = Resources.UniversalCapture_BrowseDesc;
                    // The browser opens at the engine's current directory, and the Directory
                    // setter below writes the chosen path back and notifies bindings.
                    dlg.SelectedPath = Directory;

                    // On Cancel, the engine directory is left unchanged.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        Directory = dlg.SelectedPath;
                    }
                }
            }
            catch (Exception ex) { ex.HandleApplicationException(); }
        }

        #endregion

        #region Private Methods

        private void ShowSettings()
        {
            try
            {
                using (UniversalCaptureSetupDialog dialog = new UniversalCaptureSetupDialog())
                {
                    // Matches the WinForms dialog's text direction to the current UI culture.
                    dialog.RightToLeft = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No;
                    dialog.RightToLeftLayout = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
                    // This load has its own empty catch. If any read or cast fails, the fields
                    // after it keep the dialog's defaults and the dialog still opens.
                    try
                    {
                        dialog.SearchPath = Directory;
                        dialog.SearchSubfolders = Convert.ToBoolean(GetEngineProperty(Prop_IncludeSubFolders));
                        dialog.CurrentFileTypeList = (string)GetEngineProperty(Prop_PageFilter);
                        dialog.QueueLimit = Convert.ToInt32(GetEngineProperty(Prop_QueueLimit));

                        // The timeout is read only when scan-until is on. The direct int cast
                        // throws unless the engine returns a boxed int, and the empty catch
                        // absorbs that.
                        if (Convert.ToBoolean(GetEngineProperty(Prop_ScanUntil)))
                        {
                            dialog.ContinueUntilTimer = true;
                            dialog.ContinueUntilTimeOut = (int) GetEngineProperty(Prop_ScanUntilTimeOut);
                        }
                        else
                        {
                            dialog.ContinueUntilTimer = false;
                        }

                        // Delete takes precedence over move. A non-empty move path is shown only
                        // when delete is off, and when neither is set the dialog shows the ignore
                        // option.
                        if (Convert.ToBoolean(GetEngineProperty(Prop_DeleteImages)))
                        {
                            dialog.DeleteFiles = true;
                        }
                        else
                        {
                            string moveToPath = GetEngineProperty(Prop_MoveImagesTo) as string;

                            if (!string.IsNullOrEmpty(moveToPath))
                            {
                                dialog.MoveFiles = true;
                                dialog.MoveFilesPath = moveToPath;
                            }
                            else
                            {
                                dialog.IgnoreFiles = true;
                            }
                        }

                        dialog.KeepFilesSeparate = (Convert.ToBoolean(GetEngineProperty(Prop_Presort)));

                        // The engine stores the inverse flag, so the value is negated when loaded
                        // here and again when saved below.
                        dialog.IncludeDriveLetters = !(Convert.ToBoolean(GetEngineProperty(Prop_RemoveDrivePath)));

                        dialog.ImportPDFImages = Convert.ToBoolean(GetEngineProperty(Prop_ImportPDFImages));
                        dialog.ImportPDFText = Convert.ToBoolean(GetEngineProperty(Prop_ImportPDFText));
                        dialog.FlattenPDFFields = Convert.ToBoolean(GetEngineProperty(Prop_FlattenPDFFields));
                        dialog.ImportPDFAnnotations = Convert.ToBoolean(GetEngineProperty(Prop_ImportPDFAnnotations));
                        dialog.ImportMonoPDFS = Convert.ToBoolean(GetEngineProperty(Prop_ImportPDFMonoImages));
                        dialog.PDFUseCustomDPI = Convert.ToBoolean(GetEngineProperty(Prop_ImportPDFUseCustomDPI));
                        dialog.PDFCustomDPI = (int)GetEngineProperty(Prop_ImportPDFCustomDPI);
                        dialog.KeepPDFEdoc = Convert.ToBoolean(GetEngineProperty(Prop_ImportPDFEdoc));
                    }
                    catch { }

                    // Shown modally over the application window, and nothing is written back
                    // unless the user presses OK.
                    if (dialog.ShowDialog(Win32WindowWrapper.GetApplicationWindow()) == DialogResult.OK)
                    {
                        // Goes through the Directory setter, so bindings are notified as well.
                        Directory = dialog.SearchPath;
                        SetEngineProperty(Prop_IncludeSubFolders, dialog.SearchSubfolders);
                        SetEngineProperty(Prop_PageFilter, dialog.CurrentFileTypeList);
                        // Passing the dialog's list skips re-reading the engine, then selects or
                        // adds the matching dropdown entry.
                        UpdateFilter(dialog.CurrentFileTypeList);
                        SetEngineProperty(Prop_ScanUntil, dialog.ContinueUntilTimer);
                        // The timeout is saved even when scan-until is off.
                        SetEngineProperty(Prop_ScanUntilTimeOut, dialog.ContinueUntilTimeOut);
                        SetEngineProperty(Prop_QueueLimit, dialog.QueueLimit);

                        // The three file-handling choices are stored as two engine values, a
                        // delete flag and a move path, and the path is cleared for both delete and
                        // ignore. For example, Move with a path saves DELETEFILES false and
                        // MOVETOPATH as that path.
                        if (dialog.DeleteFiles)
                        {
                            SetEngineProperty(Prop_DeleteImages, true);
                            SetEngineProperty(Prop_MoveImagesTo, string.Empty);
                        }
                        else if (dialog.MoveFiles)
                        {
                            SetEngineProperty(Prop_DeleteImages, false);
                            SetEngineProperty(Prop_MoveImagesTo, dialog.MoveFilesPath);
                        }
                        else
                        {
                            SetEngineProperty(Prop_DeleteImages, false);
                            SetEngineProperty(Prop_MoveImagesTo, string.Empty);
                        }

                        SetEngineProperty(Prop_Presort, dialog.KeepFilesSeparate);

                        SetEngineProperty(Prop_RemoveDrivePath, !dialog.IncludeDriveLetters);

                        SetEngineProperty(Prop_ImportPDF, dialog.ImportPDFs);
                        SetEngineProperty(Prop_ImportPDFImages, dialog.ImportPDFImages);
                        SetEngineProperty(Prop_FlattenPDFFields, dialog.FlattenPDFFields);
                        SetEngineProperty(Prop_ImportPDFText, dialog.ImportPDFText);
                        SetEngineProperty(Prop_ImportPDFAnnotations, dialog.ImportPDFAnnotations);
                        SetEngineProperty(Prop_ImportPDFMonoImages, dialog.ImportMonoPDFS);
                        SetEngineProperty(Prop_ImportPDFUseCustomDPI, dialog.PDFUseCustomDPI);
                        SetEngineProperty(Prop_ImportPDFCustomDPI, dialog.PDFCustomDPI);
                        SetEngineProperty(Prop_ImportPDFEdoc, dialog.KeepPDFEdoc);
                    }
                }
            }
            catch (Exception ex) { ex.HandleApplicationException(); }
        }

        /// <summary>
        /// Updates the Filter dropdown.
        /// If the current filter doesn't exist in the list then it also adds this filter to the existing list filters.
        /// </summary>
        /// <param name="filter">The filter to be added to the filter list</param>
        private void UpdateFilter(string filter = null)
        {
            try
            {
                // With no argument, falls back to the engine's page filter. A null or empty result
                // leaves the dropdown untouched.
                filter = filter ?? GetEngineProperty(Prop_PageFilter) as string;

                if (!string.IsNullOrEmpty(filter))
                {
                    int index = 0;

                    foreach (UniversalCaptureFilter f in Filters)
                    {
                        // The match ignores case but must cover the whole string. For example,
                        // "*.PDF" matches the PDF entry, while "*.pdf;*.tif" matches no built-in
                        // entry.
                        if (f.Extensions.Equals(filter, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Sets the field rather than the property, so SetFilter is skipped and
                            // the engine is not written again.
                            currentFilterIndex = index;
                            OnPropertyChanged("SelectedFilterIndex");
                            return;
                        }
                        index++;
                    }

                    // A last entry that is not all-files must be an earlier custom entry, so it is
                    // removed and at most one custom entry exists. For example, after "*.txt" and
                    // then "*.csv", the list holds the four built-ins plus only the csv entry.
                    if (!Filters.Last().Name.Equals(Resources.AllFilesFilter))
                    {
                        Filters.RemoveAt(Filters.Count - 1);
                    }

                    // Setting SelectedFilterIndex also writes the custom extensions to the engine
                    // through SetFilter. With four built-ins, the new index is 4.
                    Filters.Add(new UniversalCaptureFilter(string.Format(Resources.CustomFilter, filter), filter));
                    SelectedFilterIndex = Filters.Count - 1;

                    // Raised for the properties themselves, in addition to the change events the
                    // ObservableCollection already sends for Add and RemoveAt.
                    OnPropertyChanged("Filters");
                    OnPropertyChanged("SelectedFilterIndex");
                }
            }
            catch (Exception ex) { ex.HandleApplicationException(); }
        }

        private void SetFilter(int index)
        {
            try
            {
                // Negative or out-of-range indexes are ignored, leaving the engine's page filter
                // as it was.
                if ((Filters.Count > 0) && (index >= 0) && (index < Filters.Count))
                {
                    SetEngineProperty(Prop_PageFilter, Filters[index].Extensions);
                }
            }
            catch (Exception ex) { ex.HandleApplicationException(); }
        }

        #endregion
    }
}
