/*
 * Lets the user pick a save target for the current configuration. The target can be a new
 * workspace name, an existing workspace to overwrite, or the same session when the configuration
 * belongs to one. Setting Notification fills the list of existing names, picks the initial
 * selection and mode, and suggests a new name that is not yet in use. AcceptName takes the name
 * from whichever mode is active, refuses an existing workspace that still has documents, and
 * writes the name, the confirmation and the default-workspace choice back to the notification.
 * Validation runs through IDataErrorInfo on WorkspaceName, against the upper-cased set of existing
 * names.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Scanning.Notifications;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Utilities;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

#nullable enable

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class SaveWorkspaceViewModel : BindableBase, IInteractionRequestAware, IDataErrorInfo
    {
        private SaveWorkspaceNotification? notification;
        private string? workspaceName;
        private string? validationError;
        private bool isNameValid;
        private bool isDefaultWorkspace;
        /// <summary>
        /// Holds the existing names in upper case so comparisons ignore case. For example,
        /// "Invoices" is stored as "INVOICES", so typing "invoices" is reported as in use.
        /// </summary>
        private List<string> usedWorkspaceNames = new List<string>();

        public SaveWorkspaceViewModel()
        {
            AcceptCommand = new DelegateCommand(AcceptName);
            CancelCommand = new DelegateCommand(CancelInteraction);
            WorkspaceName = string.Empty;

            IsNameInvalid = false;
            IsSameSession = false;
            IsExistingWorkspace = false;
        }

        public Action FinishInteraction { get; set; } = null!;

        public INotification? Notification
        {
            get
            {
                return notification;
            }

            set
            {
                if (value is SaveWorkspaceNotification)
                {
                    notification = value as SaveWorkspaceNotification;
                    var usedNames = new List<string>(notification!.ExistingWorkspaces.Select(w => w.Name));

                    usedWorkspaceNames = usedNames.Select(w => w.ToUpper()).ToList();

                    ExistingWorkspaces = new ObservableCollection<string>(usedNames);
                    HasExistingWorkspace = ExistingWorkspaces.Count > 0;
                    // The match here is exact and case-sensitive. A result of -1 means the current
                    // name is not among the existing workspaces.
                    SelectedWorkspaceIndex = ExistingWorkspaces.IndexOf(notification.WorkspaceName);
                    SelectedWorkspaceName = notification.WorkspaceName;

                    // The shell tells whether the current configuration is a session's (storage
                    // method); then the same-session branch below is taken.
                    IsSession = notification.IsSession;
                    if (IsSession)
                    {
                        IsSameSession = true;
                        IsExistingWorkspace = false;
                    }
                    else
                    {
                        IsSameSession = false;
                        // This is decided before the fallback below moves the index to 0, so
                        // falling back to the first entry never switches the dialog into
                        // existing-workspace mode.
                        IsExistingWorkspace = SelectedWorkspaceIndex >= 0;
                    }

                    // The fallback selects the first existing workspace, or an empty name when
                    // there are none.
                    if (SelectedWorkspaceIndex < 0)
                    {
                        SelectedWorkspaceIndex = 0;
                        SelectedWorkspaceName = HasExistingWorkspace ? ExistingWorkspaces[0] : string.Empty;
                    }

                    int index = 1;
                    string suggestedName;
                    // Tries index 1, 2, 3 and so on until the formatted name, upper-cased, is not
                    // in use. If the names for 1 and 2 are taken, the suggestion uses 3.
                    do
                    {
                        suggestedName = string.Format(Resources.SuggestedWorkspaceNameFormat, index++);
                    } while (usedWorkspaceNames.Contains(suggestedName.ToUpper()));

                    WorkspaceName = suggestedName;

                    OnPropertyChanged("DefaultWorkspaceDisplayMessage");
                    OnPropertyChanged(nameof(ExistingWorkspaces));
                    OnPropertyChanged(nameof(IsExistingWorkspace));
                    OnPropertyChanged(nameof(HasExistingWorkspace));
                    OnPropertyChanged(nameof(SelectedWorkspaceName));
                    OnPropertyChanged(nameof(WorkspaceName));
                }
            }
        }

        public ICommand AcceptCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ObservableCollection<string> ExistingWorkspaces { get; set; } = null!;

        public int SelectedWorkspaceIndex { get; set; }

        public string? SelectedWorkspaceName { get; set; }

        public string? WorkspaceName
        {
            get
            {
                return workspaceName;
            }
            set
            {
                // The early return avoids a redundant SetProperty. That matters because every
                // change triggers WorkspaceName validation through the indexer.
                if (workspaceName != value)
                {
                    SetProperty(ref workspaceName, value);
                }
            }
        }

        public bool IsNameInvalid
        {
            get
            {
                return isNameValid;
            }
            private set
            {
                if (isNameValid != value)
                {
                    SetProperty(ref isNameValid, value);
                }
            }
        }

        public bool IsDefaultWorkspace
        {
            get
            {
                return isDefaultWorkspace;
            }
            set
            {
                SetProperty(ref isDefaultWorkspace, value);
            }
        }

        /// <summary>
        /// Read from the notification each time, and empty when no SaveWorkspaceNotification has
        /// been set.
        /// </summary>
        public string DefaultWorkspaceName
        {
            get
            {
                if (Notification != null && Notification is SaveWorkspaceNotification saveWorkspaceNotification)
                {
                    return saveWorkspaceNotification.DefaultWorkspaceName!;
                }

                return string.Empty;
            }
        }

        public bool IsSession { get; private set; }

        public bool IsSameSession { get; set; }

        public bool IsExistingWorkspace { get; set; }

        public bool HasExistingWorkspace { get; set; }

        public string? Error
        {
            get
            {
                return validationError;
            }
        }

        /// <summary>
        /// Only WorkspaceName is validated. Any other column, or a valid name, yields an empty
        /// string, which counts as no error.
        /// </summary>
        public string? this[string columnName]
        {
            get
            {
                if (columnName.Equals(nameof(WorkspaceName)))
                {
                    if (!ValidateName(workspaceName))
                    {
                        return validationError;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The same-session mode takes priority over the existing-workspace mode, and typed-name
        /// mode is the fallback. On the non-empty-workspace message, or on any exception, the
        /// method returns before FinishInteraction, so the dialog stays open.
        /// </summary>
        private void AcceptName()
        {
            try
            {
                if (notification != null)
                {
                    string workspaceName = string.Empty;
                    if (IsSameSession)
                    {
                        workspaceName = notification.WorkspaceName!;
                    }
                    else if (IsExistingWorkspace)
                    {
                        workspaceName = SelectedWorkspaceName!;
                        // The item is found by an exact name match against the notification's
                        // workspaces. BatchService then decides whether that workspace still holds
                        // documents.
                        var configurationItem = notification.ExistingWorkspaces.FirstOrDefault(w => w.Name == workspaceName);
                        if (HasUnstoredDocuments(configurationItem!))
                        {
                            UIUtil.ShowMessageBox(Resources.WorkspaceNotEmpty, MessageBoxButton.OK, true, false);
                            return;
                        }
                    }
                    else
                    {
                        workspaceName = this.WorkspaceName!;
                    }

                    notification.WorkspaceName = workspaceName;
                    notification.Confirmed = true;

                    if (IsDefaultWorkspace)
                    {
                        // The default is recorded unless the save goes into the current session
                        // itself. In a non-session configuration it is always recorded.
                        if (!IsSession || !IsSameSession)
                        {
                            notification.DefaultWorkspaceName = workspaceName;
                        }
                    }
                }

                // The name is cleared before closing so the view model does not keep the last
                // typed value.
                WorkspaceName = string.Empty;
                FinishInteraction();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private bool HasUnstoredDocuments(ConfigurationItem configurationItem)
        {
            return notification!.BatchService.HasDocuments(configurationItem!.ID);
        }

        /// <summary>
        /// Marks the dialog as not confirmed and leaves the notification's workspace name
        /// unchanged.
        /// </summary>
        private void CancelInteraction()
        {
            try
            {
                if (notification != null)
                {
                    notification.Confirmed = false;
                }

                WorkspaceName = string.Empty;
                FinishInteraction();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Checks an empty name first, then a case-insensitive clash with an existing name. It
        /// stores the matching message in validationError, which Error and the indexer return. It
        /// then raises change notifications so the view refreshes both Error and the invalid flag.
        /// </summary>
        private bool ValidateName(string? name)
        {
            if (string.IsNullOrEmpty(name))
            {
                validationError = Resources.WorkspaceNameNeeded;
                IsNameInvalid = true;
            }
            else if (usedWorkspaceNames.Contains(name!.ToUpper()))
            {
                validationError = Resources.WorkspaceNameInUse;
                IsNameInvalid = true;
            }
            else
            {
                validationError = string.Empty;
                IsNameInvalid = false;
            }

            OnPropertyChanged(nameof(Error));
            OnPropertyChanged(nameof(IsNameInvalid));
            return !IsNameInvalid;
        }
    }
}
