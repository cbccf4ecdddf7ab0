/*
 * Shows the retrieval-limit tab, where a checkbox and a number for each of three limits map onto
 * Settings values, and a stored 0 means no limit. ApplySettings turns the checkbox state back into
 * either the number shown or 0. RetrievalTagViewModel is a separate bindable tag entry with a
 * toggle command and an optional delete command.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Input;
using Obnevio.QuickFields.ScanningModule.Notifications;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    public class RetrievalLimitsViewModel : TabItemViewModelBase
    {
        public RetrievalLimitsViewModel(ShowLFCESettingsNotification settings) : 
            base(Resources.LFCE_NavRetrievalLimits, Resources.LFCE_RetrievalLimits_Desc, settings)
        {
            // Each checkbox starts ticked only when a positive limit is stored, so a stored 0 or a
            // negative value starts it unticked.
            IsDocumentLimit = settings.Settings.DocumentLimit > 0;
            IsPageLimit = settings.Settings.PageLimit > 0;
            IsQueueLimit = settings.Settings.QueueLimit > 0;
        }

        public bool IsDocumentLimit { get; set; }
        public bool IsPageLimit { get; set; }
        public bool IsQueueLimit { get; set; }

        public int DocumentLimit
        {
            // A stored 0 is shown as 10, so ticking the box offers 10 as the starting value. Any
            // other value, including a negative one, is shown as stored.
            get { return (Settings.DocumentLimit == 0) ? 10 : Settings.DocumentLimit; }
            set { Settings.DocumentLimit = value; }
        }

        public int PageLimit
        {
            get { return (Settings.PageLimit == 0) ? 10 : Settings.PageLimit; }
            set { Settings.PageLimit = value; }
        }

        public int QueueLimit
        {
            get { return (Settings.QueueLimit == 0) ? 10 : Settings.QueueLimit; }
            set { Settings.QueueLimit = value; }
        }


        /// <summary>
        /// Unchecked limits are written as 0, the stored form of no limit; checked limits store
        /// the value shown.
        /// </summary>
        internal override void ApplySettings()
        {
            // Writing each getter back into its own setter saves the shown value. For example, a
            // stored 0 with the box ticked is saved as 10.
            DocumentLimit = DocumentLimit;
            PageLimit = PageLimit;
            QueueLimit = QueueLimit;

            if(!IsDocumentLimit)
            {
                DocumentLimit = 0;
            }

            if (!IsPageLimit)
            {
                PageLimit = 0;
            }

            if (!IsQueueLimit)
            {
                QueueLimit = 0;
            }
        }
    }

    /// <summary>
    /// A bindable tag entry. DeleteCommand stays null when no delete callback is given, so anything
    /// bound to it has no command.
    /// </summary>
    public class RetrievalTagViewModel: BindableBase
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public bool IsSet { get; set; }

        public ICommand ToggleIsSetCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        public RetrievalTagViewModel(string name, int id, bool isSet, Action<RetrievalTagViewModel> delete)
        {
            Name = name;
            ID = id;
            IsSet = isSet;
            ToggleIsSetCommand = new DelegateCommand(OnToggleIsSet);

            if (delete != null)
            {
                DeleteCommand = new DelegateCommand(() => delete(this));
            }
        }

        private void OnToggleIsSet()
        {
            IsSet = !IsSet;
            // IsSet is an auto-property that raises no notification by itself, so a binding picks
            // up the change only because this method raises one.
            OnPropertyChanged(nameof(IsSet));
        }
    }
}
