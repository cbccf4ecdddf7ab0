/*
 * View model for scanning documents from a local folder. The subfolder flag, search directory and
 * page filter are kept as scan-engine properties on the workspace through base class helpers
 * rather than in fields. Validate reports success when the workspace has at least one processing
 * configuration item and a search path is set. The folder dialog writes its choice back into that
 * path.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Input;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class StartPageFromComputerViewModel : ScanEngineViewModelBase
    {
        public ICommand OpenFolderBrowserDialog { get; private set; }

        public bool IncludeSubfolders
        {
            get
            {
                // An unset property reads as null and is reported as false.
                var value = GetWorkspaceScanEngineProperty("INCLUDESUBFOLDERS");
                return value != null && (bool) value;
            }
            set { SetWorkspaceScanEngineProperty("INCLUDESUBFOLDERS", value); }
        }

        public string SearchPath
        {
            // A missing or non-string value reads as an empty string.
            get => GetWorkspaceScanEngineProperty("SEARCHDIRECTORY") as string ?? string.Empty;
            set
            {
                SetWorkspaceScanEngineProperty("SEARCHDIRECTORY", value);
                // The change is raised explicitly so a path chosen in the dialog shows up in the
                // view.
                OnPropertyChanged("SearchPath");
            }
        }

        /// <summary>
        /// Pairs a display name with a semicolon-separated list of wildcard patterns; the pattern
        /// list is what gets stored as PAGEFILTER.
        /// </summary>
        public sealed class FilterType
        {
            public FilterType(string name, string extension)
            {
                this.Name = name;
                this.Extension = extension;
            }

            public string Name { get; set; }

            public string Extension { get; set; }
        }

        public List<FilterType> Filters { get; private set; }

        private int selectedFilterIndex;

        public int SelectedFilterIndex
        {
            get
            {
                return selectedFilterIndex;
            }
            set
            {
                selectedFilterIndex = value;
                // Only an index below Filters.Count writes PAGEFILTER; for a larger index the
                // value is kept, but the stored filter is left as it was.
                if (selectedFilterIndex < Filters.Count)
                    SetWorkspaceScanEngineProperty("PAGEFILTER", Filters[selectedFilterIndex].Extension);
            }
        }

        public StartPageFromComputerViewModel(IConfigurationService configService, IEventAggregator eventAggregator, StartPageNewViewModel startPageNewViewModel) :
            base(startPageNewViewModel, configService, eventAggregator)
        {
            OpenFolderBrowserDialog = new DelegateCommand(OnOpenFolderBrowser);
            ValidateCommand = new DelegateCommand<object>(Validate);

            Filters = new List<FilterType>
            {
                new FilterType(Resources.ImageFilesFilter, "*.jpg;*.jpeg;*.tif;*.tiff;*.png;*.gif;*.bmp"),
                new FilterType(Resources.PDFFilesFilter, "*.pdf"),
                new FilterType(Resources.OfficeFilesFilter, "*.docx;*.doc;*.xlsx;*.xls"),
                new FilterType(Resources.AllFilesFilter, "*.*")
            };

            // This runs on each construction and overwrites any stored PAGEFILTER with the image
            // file patterns.
            SelectedFilterIndex = 0;
        }

        public override void Validate(object param = null)
        {
            try
            {
                bool validated = true;

                // If Workspace is not an ApplicationConfiguration, the cast throws and the
                // exception goes to the catch below.
                validated &= ((ApplicationConfiguration)startPageNewViewModel.Workspace).GetProcessingConfigurationItems().Count > 0;
                validated &= !string.IsNullOrEmpty(SearchPath);

                Validated = validated;
                // Validated must be assigned before the base call.
                base.Validate(null);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OnOpenFolderBrowser()
        {
            try
            {
                using (var folderBrowserDialog = new FolderBrowserDialog())
                {
                    // Opens the dialog at the current path; an empty path leaves the dialog's
                    // default start location.
                    folderBrowserDialog.SelectedPath = SearchPath;

                    // Cancelling leaves SearchPath unchanged.
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                        SearchPath = folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
    }
}
