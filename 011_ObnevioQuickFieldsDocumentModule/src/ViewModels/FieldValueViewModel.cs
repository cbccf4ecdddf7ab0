using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// One value of a field. It holds the value, its validation state and its focus state. It talks
    /// to its owning field only by publishing FieldValueRequest events.
    /// </summary>
    public class FieldValueViewModel : ValidatableBindableBase
    {
        private readonly IFieldsService fieldsService;
        private readonly IDocumentValidationService fieldValidationService;
        private readonly IEventAggregator eventAggregator;
        private readonly int groupID;
        private FieldDefinition fieldDefinition;
        private bool isBlankValueForMultivaluedField;
        private object value;
        private bool addedCurrentValueToListValues = false;
        private bool putFocusInFieldValue = false;
        private bool hasFocus = false;
        private bool editControlHasFocus = false;
        private bool validationButtonHasFocus = false;
        private bool auxiliaryControlHasFocus = false;
        private bool deleteButtonHasFocus = false;
        private bool applyFieldValue = false;
        private bool isReadOnly = false;
        private bool isDropDownOpen = false;

        /// <summary>
        /// Event that notifies that the value changed
        /// </summary>
        public event EventHandler<FieldValueViewModel> FieldValueChanged;

        /// <summary>
        /// Constructor for FieldValueViewModel
        /// </summary>
        /// <param name="fieldsService">Field Services</param>
        /// <param name="fieldValidationService">Document Validation Service</param>
        /// <param name="eventAggregator">Event Aggregator</param>
        /// <param name="field">Field Definition associated with this field</param>
        /// <param name="value">The Field Value object associated with this view model</param>
        /// <param name="validateInitialValue">pass false if the value is invalid, but was not modified by the user</param>
        /// <param name="groupID">ID of the field group this value belongs to</param>
        /// <param name="isReadOnly">whether or not the value is read only</param>
        /// <param name="isBlankMVField">whether or not this is blank field for an MV field</param>
        /// <param name="index">index of the field value for focus purposes</param>
        public FieldValueViewModel(IFieldsService fieldsService, IDocumentValidationService fieldValidationService, 
            IEventAggregator eventAggregator, FieldDefinition field, object value, bool validateInitialValue = true, 
            int groupID = 0, bool isReadOnly = false, bool isBlankMVField = false, int index = -1)
        {
            this.fieldsService = fieldsService;
            this.fieldValidationService = fieldValidationService;
            this.eventAggregator = eventAggregator;
            this.fieldDefinition = field;
            this.groupID = groupID;
            this.isReadOnly = isReadOnly;
            this.isBlankValueForMultivaluedField = isBlankMVField;
            this.value = value;
            // -1 maps to int.MaxValue, so an unindexed value never counts as index 0 when focus
            // goes to the default or current field.
            this.index = (index == -1 ? int.MaxValue : index);

            this.DeleteValueCommand = new DelegateCommand(() =>
            {
                this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.DeleteValue);
            });

            this.ValueEditedCommand = new DelegateCommand(() =>
            {
                this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.NotifyValueEdited);
            });

            this.MoveFocusToNextFieldValueCommand = new DelegateCommand(() =>
            {
                this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.MoveFocusToNextFieldValue);
            });

            this.MoveFocusToPreviousFieldValueCommand = new DelegateCommand(() =>
            {
                this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.MoveFocusToPreviousFieldValue);
            });

            this.OpenDropDownCommand = new DelegateCommand(() =>
            {
                this.IsDropDownOpen = true;
            },
            () =>
            {
                return !this.IsDropDownOpen;
            });

            this.PutFocusInFieldValueCommand = new DelegateCommand<string>((string navID) =>
            {
                // Set to false first because SetProperty raises a change only when the value
                // differs. This way bound controls are notified even if the flag was already true.
                this.PutFocusInFieldValue = false;
                this.PutFocusInFieldValue = true;
            },
            this.ShouldGrabFocus);

            this.PropertyChanged += FieldValue_PropertyChanged;

            // Callers pass false when the initial value is invalid but was not edited by the user,
            // so no error shows yet.
            if (validateInitialValue)
            {
                this.Revalidate("Value", false);
            }
        }

        /// <summary>
        /// Value associated with this field
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.UpdateValue(value);
            }
        }

        #region FIELD DEFINITION ACCESSIBLE PROPERTIES

        /// <summary>
        /// Gets the field type
        /// </summary>
        public FieldType FieldType
        {
            get { return this.fieldDefinition.Type; }
        }

        /// <summary>
        /// Gets the list values (only applicable to the list type)
        /// </summary>
        public List<string> ListValues
        {
            get
            {
                // Returns a new copy on every call. A string value that is not among the
                // definition's options is appended, and that sets a flag so later UpdateValue
                // calls raise a ListValues change. Nothing resets the flag.
                var listValues = new List<string>(fieldDefinition.ListValues);
                if (Value != null && Value is string && !listValues.Contains((string)Value))
                {
                    this.addedCurrentValueToListValues = true;
                    listValues.Add((string)Value);
                }
                return listValues;
            }
        }

        /// <summary>
        /// Gets whether or not the field is read only
        /// </summary>
        public bool IsReadOnly
        {
            // Read-only if either the definition or the constructor says so.
            get { return this.fieldDefinition.IsReadOnly || this.isReadOnly; }
        }

        /// <summary>
        /// Whether or not this value represents an empty value for a MV field
        /// </summary>
        public bool IsBlankValueForMultivaluedField
        {
            get { return this.isBlankValueForMultivaluedField; }
            set
            {
                this.isBlankValueForMultivaluedField = value;
                // Blank state changes CanBeDeleted, which validation reads, so both are refreshed.
                this.Revalidate("Value", false);
                this.OnPropertyChanged("CanBeDeleted");
            }
        }

        /// <summary>
        /// Whether or not to ignore the required constraint (sometimes the first field cannot be deleted)
        /// </summary>
        public bool IgnoreRequiredConstraint { get; set; }

        /// <summary>
        /// Whether or not the value can be deleted
        /// </summary>
        public bool CanBeDeleted
        {
            get
            {
                // Deletable only for a non-blank, editable value of a multi-valued field outside
                // any group (groupID 0).
                return FieldDefinition.IsMultiValued
                    && !IsBlankValueForMultivaluedField
                    && !IsReadOnly
                    && this.groupID == 0;
            }
        }

        #endregion

        /// <summary>
        /// Validation errors
        /// </summary>
        public IEnumerable ValidationErrors
        {
            get { return this.GetErrors("Value"); }
        }

        /// <summary>
        /// Whether or not to put focus into this field value
        /// </summary>
        public bool PutFocusInFieldValue
        {
            get { return this.putFocusInFieldValue; }
            set { this.SetProperty(ref this.putFocusInFieldValue, value); }
        }

        /// <summary>
        /// Reponse to field value request
        /// </summary>
        public DelegateCommand<string> PutFocusInFieldValueCommand { get; private set; }

        /// <summary>
        /// Focus target ID which is a unique string for each UI element in this field's set of values 
        /// </summary>
        public string FocusTargetID
        {
            get
            {
                // Field "Name" at index 2 in group 3 gives "Document.Field.Name[2].Group3".
                // Ungrouped, it gives "Document.Field.Name[2]".
                return (this.groupID > 0) ? string.Format("Document.Field.{0}[{1}].Group{2}", FieldDefinition.Name, this.Index, this.groupID) :
                    string.Format("Document.Field.{0}[{1}]", FieldDefinition.Name, this.Index);
            }
        }

        private int index = int.MaxValue;
        /// <summary>
        /// Gets or sets the index of this field (corresponds to order in field collection)
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }

            set
            {
                this.index = value;
                // Index feeds both the validation rule for non-first values and FocusTargetID.
                this.Revalidate("Value", false);
                this.OnPropertyChanged("FocusTargetID");
            }
        }

        /// <summary>
        /// Whether or not any part of this field has focus
        /// </summary>
        public bool HasFocus
        {
            get
            {
                return this.hasFocus;
            }

            set
            {
                // Got-focus and lost-focus requests are sent only on an actual change.
                if (this.HasFocus != value)
                {
                    this.SetProperty(ref this.hasFocus, value);
                    if (this.HasFocus)
                    {
                        this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.NotifyValueGotFocus);
                    }
                    else
                    {
                        this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.NotifyValueLostFocus);
                    }
                }
            }
        }

        /// <summary>
        /// Whether or not the edit part of this field has focus
        /// </summary>
        public bool EditControlHasFocus
        {
            get { return this.editControlHasFocus; }
            set { this.SetProperty(ref this.editControlHasFocus, value); }
        }

        /// <summary>
        /// Whether or not drop down is open
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return this.isDropDownOpen; }
            set { this.SetProperty(ref this.isDropDownOpen, value); }
        }

        /// <summary>
        /// Whether or not the field value that has focus should apply the value
        /// </summary>
        public bool ApplyFieldValue
        {
            get { return this.applyFieldValue; }
            set { this.SetProperty(ref this.applyFieldValue, value); }
        }

        /// <summary>
        /// Whether or not the validation button part of this field has focus
        /// </summary>
        public bool ValidationButtonHasFocus
        {
            get { return this.validationButtonHasFocus; }
            set { this.SetProperty(ref this.validationButtonHasFocus, value); }
        }

        /// <summary>
        /// Whether or not the auxilliary button part of this field has focus
        /// </summary>
        public bool AuxiliaryControlHasFocus
        {
            get { return this.auxiliaryControlHasFocus; }
            set { this.SetProperty(ref this.auxiliaryControlHasFocus, value); }
        }

        /// <summary>
        /// Whether or not the delete button part of this field has focus
        /// </summary>
        public bool DeleteButtonHasFocus
        {
            get { return this.deleteButtonHasFocus; }
            set { this.SetProperty(ref this.deleteButtonHasFocus, value); }
        }

        /// <summary>
        /// Event fired when the user clicks on the trash can delete button
        /// </summary>
        public DelegateCommand DeleteValueCommand { get; private set; }

        /// <summary>
        /// Edited command to notify field of change - to be called by derived classes
        /// </summary>
        public DelegateCommand ValueEditedCommand { get; private set; }

        /// <summary>
        /// Move focus to the next field value
        /// </summary>
        public DelegateCommand MoveFocusToNextFieldValueCommand { get; private set; }

        /// <summary>
        /// Move focus to the previous field value
        /// </summary>
        public DelegateCommand MoveFocusToPreviousFieldValueCommand { get; private set; }

        /// <summary>
        /// To open the drop down
        /// </summary>
        public DelegateCommand OpenDropDownCommand { get; private set; }

        /// <summary>
        /// Updates the value for this field
        /// </summary>
        /// <param name="newValue">New Value</param>
        /// <param name="isSilent">silent update</param>
        public void UpdateValue(object newValue, bool isSilent = false)
        {
            // This compares object references. Two separately boxed equal numbers count as
            // different and go through the update.
            if (this.value != newValue)
            {
                // Value is stored and its change raised before revalidation, so validation sees
                // the new value.
                this.SetProperty(ref this.value, newValue, "Value");
                try
                {
                    if (this.addedCurrentValueToListValues)
                    {
                        OnPropertyChanged("ListValues");
                    }
                    this.Revalidate("Value", false);
                    // isSilent suppresses only FieldValueChanged. Property change notification and
                    // validation still happen.
                    if (!isSilent && this.FieldValueChanged != null)
                    {
                        FieldValueChanged(this, this);
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            }
        }

        /// <summary>
        /// Gets the field definition object associated with this view model
        /// </summary>
        protected FieldDefinition FieldDefinition
        {
            get { return this.fieldDefinition; }
        }

        /// <summary>
        /// Gets the fields service
        /// </summary>
        protected IFieldsService FieldsService
        {
            get
            {
                return this.fieldsService;
            }
        }

        /// <summary>
        /// Gets the field validation service
        /// </summary>
        protected IDocumentValidationService FieldValidationService
        {
            get
            {
                return this.fieldValidationService;
            }
        }

        /// <summary>
        /// Performs validation for this entry
        /// </summary>
        /// <param name="propertyName">property to validate</param>
        /// <returns>A validation result</returns>
        protected override ValidatableBindableBase.Result PerformValidation(string propertyName)
        {
            try
            {
                if (propertyName == "Value")
                {
                    // Ungrouped multi-valued entries past the first that cannot be deleted, such
                    // as a trailing blank entry, report no errors. This keeps an empty spare entry
                    // from failing the required rule.
                    if (this.FieldDefinition.IsMultiValued && !this.CanBeDeleted && this.Index != 0 && this.FieldDefinition.GroupId == 0)
                    {
                        return new ValidatableBindableBase.Result(new List<IValidationError>());
                    }

                    // false and null: no runtime option list applies to a plain value.
                    return new ValidatableBindableBase.Result(new List<IValidationError>(this.FieldValidationService.ValidateField(this.FieldDefinition, this.Value, this.FieldDefinition.IsRequired && !this.IgnoreRequiredConstraint, false, null)));
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            return new ValidatableBindableBase.Result(new List<IValidationError>());
        }

        /// <summary>
        /// Called when the Errors property is set for this BindableBase
        /// </summary>
        /// <param name="propertyName">property that changed</param>
        protected override void OnErrorsChanged(string propertyName)
        {
            base.OnErrorsChanged(propertyName);
            // ValidationErrors is computed from GetErrors, so its change has to be raised by hand.
            // The published event lets other parts react to this value's validity.
            this.OnPropertyChanged("ValidationErrors");
            eventAggregator.GetEvent<FieldValueValidationChangedEvent>().Publish(this);
        }

        /// <summary>
        /// Callback after field view model changes - used to call HasFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FieldValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "EditControlHasFocus" || e.PropertyName == "AuxiliaryControlHasFocus" || e.PropertyName == "ValidationButtonHasFocus" ||
                    e.PropertyName == "DeleteButtonHasFocus")
                {
                    // Zoom events are published only for edit-control focus, and only when the
                    // definition has an enabled zoom field.
                    if (this.FieldDefinition.ZoomField != null && this.FieldDefinition.ZoomField.Enabled && e.PropertyName == "EditControlHasFocus")
                    {
                        if (this.EditControlHasFocus)
                        {
                            this.eventAggregator.GetEvent<ZoomFieldGotFocusEvent>().Publish(this.FieldDefinition.ZoomField);
                        }
                        else
                        {
                            this.eventAggregator.GetEvent<ZoomFieldLostFocusEvent>().Publish(this.FieldDefinition.ZoomField);
                        }
                    }

                    // The value has focus while any of its four parts does.
                    this.HasFocus = this.EditControlHasFocus || this.AuxiliaryControlHasFocus || this.ValidationButtonHasFocus || this.DeleteButtonHasFocus;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Callers read ReturnValue right after Publish, so a subscriber must fill it during
        /// Publish. Returns null if publishing throws.
        /// </summary>
        private FieldValueRequestArgs MakeRequestToField(FieldValueRequestArgs.FieldValueRequest request)
        {
            try
            {
                FieldValueRequestArgs args = new FieldValueRequestArgs(this.fieldDefinition.Name, this, request, null);
                this.eventAggregator.GetEvent<FieldValueRequest>().Publish(args);
                return args;
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
            return null;
        }

        /// <summary>
        /// Determines whether or not we should grab focus
        /// Navigation ID is aiming for a specific field, the default, or current field
        /// </summary>
        /// <param name="navID">the navigation ID</param>
        /// <returns>whether or not to grab focus</returns>
        private bool ShouldGrabFocus(string navID)
        {
            try
            {
                // An exact target match always takes focus. Otherwise only the first value (index
                // 0) answers default-field or current-field navigation.
                if (navID == this.FocusTargetID)
                {
                    return true;
                }

                if (this.Index == 0)
                {
                    if (navID == "Document.DefaultField")
                    {
                        FieldValueRequestArgs args = this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.IsFieldTheDefaultField);
                        if (args != null)
                        {
                            return (bool)args.ReturnValue;
                        }
                    }
                    else if (navID == "Document.CurrentField")
                    {
                        FieldValueRequestArgs args = this.MakeRequestToField(FieldValueRequestArgs.FieldValueRequest.IsFieldTheCurrentField);
                        if (args != null && (args.ReturnValue is bool))
                        {
                            return (bool)args.ReturnValue;
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
            // No match, no answer, or an error means focus is not taken.
            return false;
        }
    }
}
