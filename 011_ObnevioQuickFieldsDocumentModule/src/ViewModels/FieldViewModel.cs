/*
 * A view model for one document field: it wraps a field definition and a list of raw values and
 * turns them into an observable collection of per-value view models. For multi-valued fields it
 * keeps a trailing blank entry so the user can add values. A change to the collection or to any
 * value triggers the required-field check and raises DocumentFieldValuesChanged with a Field built
 * from the non-blank values. Through the event aggregator it relays its values' validation changes
 * and answers value requests addressed to its field name, such as delete, edit, focus, queries and
 * navigation. CleanUp detaches the handlers and clears the values.
 */
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Obnevio.QuickFields.Connection.Utilities;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// Validation runs only for the "Values" property; any error on it is also published as a
    /// field-level validation change so containers can react.
    /// </summary>
    public class FieldViewModel : ValidatableBindableBase, IFieldViewModel
    {
        #region Private Variables

        private readonly IFieldsService fieldsService;
        private readonly IDocumentValidationService fieldValidationService;
        private readonly IEventAggregator eventAggregator;

        private FieldDefinition fieldDefinition;
        private ObservableCollectionEx<FieldValueViewModel> values;
        private bool hasMultipleDifferentValues;
        private bool validationButtonHasFocus;
        private bool isUnverified;
        private ReadOnlyCollection<string> processesUsingThisFieldAsCriterion;
        private ReadOnlyCollection<string> processesSettingThisFieldsValue;
        private ReadOnlyCollection<string> processesThatVerifyThisField;
        private string tooltip;
        private bool isReadOnlyValues;

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters: GroupID and isReadOnlyValues must be set before LoadFieldValues,
        /// because IsMultiValued and CreateFieldValue read them. CollectionChanged is attached only
        /// after the initial load, so populating the collection raises no
        /// DocumentFieldValuesChanged. HasMultipleDifferentValues is set before Revalidate because
        /// PerformValidation skips the check when it is true.
        /// </summary>
        public FieldViewModel(IFieldsService fieldsService, IDocumentValidationService fieldValidationService, IEventAggregator eventAggregator, string connectionID, FieldDefinition field, List<object> values, bool hasMultipleDifferentValues, bool isRequiredByTemplate, int groupID)
        {
            this.fieldsService = fieldsService;
            this.fieldValidationService = fieldValidationService;
            this.eventAggregator = eventAggregator;

            this.fieldDefinition = field;
            // Values are read-only only when they differ across the selection and the field
            // belongs to a group; for example, mixed values with groupID 3 give read-only entries,
            // while the same values with groupID 0 stay editable.
            this.isReadOnlyValues = hasMultipleDifferentValues && groupID > 0;
            this.IsRequiredByTemplate = isRequiredByTemplate;
            // A SortRank of zero or below becomes int.MaxValue, so in an ascending sort unranked
            // fields land after every ranked one.
            this.RankWithinDocClass = field.SortRank > 0 ? field.SortRank : int.MaxValue;
            this.ConnectionName = connectionID;
            this.GroupID = groupID;

            ObservableCollectionEx<FieldValueViewModel> fieldValues = new ObservableCollectionEx<FieldValueViewModel>();
            LoadFieldValues(fieldValues, values, hasMultipleDifferentValues);
            this.values = fieldValues;
            this.values.CollectionChanged += Values_CollectionChanged;

            this.HasMultipleDifferentValues = hasMultipleDifferentValues;

            GenerateTooltip();

            Revalidate("Values", false);

            this.eventAggregator.GetEvent<FieldValueValidationChangedEvent>().Subscribe(HandleFieldValueValidationChanged);
            this.eventAggregator.GetEvent<FieldValueRequest>().Subscribe(HandleFieldValueRequest);

            this.PropertyChanged += Field_PropertyChanged;

            // Only clicks on the field's own container elements are taken over; clicks inside a
            // value editor come from other sources and pass through. The focus path
            // "Document.Field.{Name}[0]" targets the first value entry.
            SelectFirstValueCommand = new DelegateCommand<MouseButtonEventArgs>((e) =>
            {
                try
                {
                    FrameworkElement fe = e.Source as FrameworkElement;
                    if (fe != null)
                    {
                        if (fe.Name == "FieldValuesContainer" || fe.Name == "FieldValueContainer" || fe.Name == "Header" || fe.Name == "Field" || fe.Name == "FieldName")
                        {
                            e.Handled = true;
                            FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}]", this.Name, 0), null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            });
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by OnFieldValuesChanged with a fresh Field holding the current non-blank values.
        /// </summary>
        public event EventHandler<Field> DocumentFieldValuesChanged;

        #endregion

        #region Command Handlers

        public DelegateCommand<MouseButtonEventArgs> SelectFirstValueCommand { get; private set; }

        #endregion

        #region Properties

        public string Name => this.fieldDefinition.Name;

        /// <summary>
        /// A field counts as required when either the definition or the template requires it;
        /// PerformValidation uses the same pair of flags.
        /// </summary>
        public string NameWithIsRequiredAsterisk
        {
            get
            {
                if (this.fieldDefinition.IsRequired || this.IsRequiredByTemplate)
                    return string.Format(Resources.Field_Required, this.fieldDefinition.Name);
                else
                    return this.fieldDefinition.Name;
            }
        }

        public FieldType Type => this.fieldDefinition.Type;

        /// <summary>
        /// A field in a group (GroupID above zero) is never treated as multi-valued, even when its
        /// definition allows several values.
        /// </summary>
        public bool IsMultiValued => this.fieldDefinition.IsMultiValued && this.GroupID == 0;

        public bool IsHidden => this.fieldDefinition.IsHidden;

        /// <summary>
        /// Combines the definition's flag with the constructor-derived flag for mixed grouped
        /// values.
        /// </summary>
        public bool IsReadOnly => this.fieldDefinition.IsReadOnly || this.isReadOnlyValues;

        public int GroupID { get; set; }

        public string GroupName { get; set; }

        public bool IsZoomField => this.fieldDefinition.ZoomField != null && this.fieldDefinition.ZoomField.Enabled;

        public bool IsDefaultField { get; set; }

        /// <summary>
        /// Compares the service's current field name to this field's name; it is false when no
        /// service was supplied.
        /// </summary>
        public bool IsCurrentField => this.fieldsService != null && this.fieldsService.CurrentField == this.Name;

        public bool IsTemplateField { get; set; }

        public bool IsRequiredByTemplate { get; set; }

        public string ConnectionName { get; private set; }

        public IFieldViewModel NextField { get; set; }

        public IFieldViewModel PreviousField { get; set; }

        /// <summary>
        /// This is computed, so its change notifications come from Field_PropertyChanged and from
        /// the focus requests in HandleFieldValueRequest.
        /// </summary>
        public bool ContainsFocus
        {
            get
            {
                if (this.ValidationButtonHasFocus)
                {
                    return true;
                }

                foreach (FieldValueViewModel val in this.Values)
                {
                    if (val.HasFocus)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public ObservableCollectionEx<FieldValueViewModel> Values => this.values;

        /// <summary>
        /// True when there are no entries or every entry is null or an empty string; a blank
        /// placeholder with a null value counts as empty, and whitespace does not.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.Values.Count == 0 || this.Values.All(fvvm =>
                {
                    return fvvm.Value == null || (fvvm.Value is string && (string)fvvm.Value == string.Empty);
                });
            }
        }

        /// <summary>
        /// Blank placeholders are dropped before comparing. A list default is compared item by item
        /// and in order. Any other default needs exactly one value equal to it; for example, values
        /// ["A", blank] with default "A" give ["A"] and so true. A string default takes the
        /// single-value branch, because string is not an IEnumerable&lt;object&gt;.
        /// </summary>
        public bool IsValueDefault
        {
            get
            {
                var fieldValues = this.Values.Where(fvvm => { return !fvvm.IsBlankValueForMultivaluedField; }).Select(fvvm => { return fvvm.Value; }).ToList();
                if (this.FieldDefinition.DefaultValue is IEnumerable<object> defaultValues)
                {
                    var list = defaultValues.ToList();
                    if (fieldValues.Count == list.Count)
                    {
                        for (int i = 0; i < fieldValues.Count; i++)
                        {
                            if (!object.Equals(fieldValues[i], list[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return fieldValues.Count == 1 && object.Equals(fieldValues[0], this.FieldDefinition.DefaultValue);
                }
            }
        }

        public bool HasMultipleDifferentValues
        {
            get { return this.hasMultipleDifferentValues; }
            set { SetProperty(ref this.hasMultipleDifferentValues, value); }
        }

        public bool ValidationButtonHasFocus
        {
            get { return this.validationButtonHasFocus; }
            set { SetProperty(ref this.validationButtonHasFocus, value); }
        }

        /// <summary>
        /// Holds the errors stored for "Values"; OnErrorsChanged raises the change notification for
        /// this property.
        /// </summary>
        public IEnumerable ValidationErrors => base.GetErrors("Values");

        public int RankWithinTemplate { get; set; }

        public int RankWithinDocClass { get; private set; }

        public bool IsUnverified
        {
            get { return this.isUnverified; }
            set { SetProperty(ref this.isUnverified, value); }
        }

        public string Constraint => this.fieldDefinition.Regex;

        /// <summary>
        /// Empty unless a zoom field exists and is enabled; a Page of -1 selects the every-page
        /// text, and any other page number is formatted into the tooltip text.
        /// </summary>
        public string ZoomFieldText
        {
            get
            {
                if (this.fieldDefinition.ZoomField != null)
                {
                    if (this.fieldDefinition.ZoomField.Enabled)
                    {
                        if (this.fieldDefinition.ZoomField.Page == -1)
                        {
                            return Resources.Tooltip_ZoomField_EveryPage;
                        }
                        else
                        {
                            return string.Format(Resources.Tooltip_ZoomField, this.fieldDefinition.ZoomField.Page);
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// These three lists stay null until UpdateRealTimeProcessStatuses finds the field in the
        /// matching role.
        /// </summary>
        public ReadOnlyCollection<string> ProcessesUsingThisFieldAsCriterion
        {
            get { return this.processesUsingThisFieldAsCriterion; }
            private set { SetProperty(ref this.processesUsingThisFieldAsCriterion, value); }
        }

        public ReadOnlyCollection<string> ProcessesSettingThisFieldsValue
        {
            get { return this.processesSettingThisFieldsValue; }
            private set { SetProperty(ref this.processesSettingThisFieldsValue, value); }
        }

        public ReadOnlyCollection<string> ProcessesThatVerifyThisField
        {
            get { return this.processesThatVerifyThisField; }
            private set { SetProperty(ref this.processesThatVerifyThisField, value); }
        }

        public string Tooltip
        {
            get { return this.tooltip; }
            private set { SetProperty(ref this.tooltip, value); }
        }

        protected FieldDefinition FieldDefinition => this.fieldDefinition;

        protected IFieldsService FieldsService => this.fieldsService;

        protected IDocumentValidationService FieldValidationService => this.fieldValidationService;

        protected IEventAggregator EventAggregator => this.eventAggregator;
        #endregion

        #region Public Methods

        /// <summary>
        /// The copy shares the services, definition, connection, group and mixed-values flag but
        /// holds only the given value. Settable properties such as GroupName, RankWithinTemplate,
        /// IsDefaultField and the navigation links are not carried over.
        /// </summary>
        public virtual IFieldViewModel Clone(object fieldValue)
        {
            return new FieldViewModel(this.fieldsService, this.fieldValidationService, this.eventAggregator, this.ConnectionName, this.fieldDefinition, new List<object>() { fieldValue }, this.HasMultipleDifferentValues, this.IsRequiredByTemplate, this.GroupID);
        }

        /// <summary>
        /// Fills the given collection from raw values. The first value is always added; later
        /// values are added only for multi-valued or grouped fields, so a plain field given
        /// ["x","y"] shows just "x". In a multi-valued field every value is marked blank when
        /// values are mixed or the field is a single empty value. Otherwise a blank entry is
        /// appended, so ["a","b"] gives a, b and a blank. A non-multi-valued field with no values
        /// gets one null entry that is not blank. Exceptions are passed to HandleMetadataException,
        /// which can leave the collection partly filled.
        /// </summary>
        private void LoadFieldValues(ObservableCollectionEx<FieldValueViewModel> fieldValues, List<object> values, bool hasMultipleDifferentValues)
        {
            try
            {
                //general behaviors based on properties
                //- field can be multivalued, but group fields cannot
                //- if the field is multi-valued, add a blank value for the user to enter new values

                bool isEmptyField = values.Count == 1 && FieldValueUtility.IsEmpty(values[0]);
                foreach (object val in values)
                {
                    if (fieldValues.Count == 0 || this.IsMultiValued || this.GroupID > 0)
                    {
                        bool isBlankValueForMultivaluedField = false;
                        //if the field is multi-valued and either has multiple different values or is empty, mark the value as blank
                        if (this.IsMultiValued && (hasMultipleDifferentValues || isEmptyField))
                        {
                            isBlankValueForMultivaluedField = true;
                        }

                        FieldValueViewModel fieldValue = CreateFieldValue(val, isBlankValueForMultivaluedField, fieldValues.Count);
                        fieldValues.Add(fieldValue);
                    }
                }

                //add a blank field if the field is multi-valued, and doesn't have multiple different values, and is not empty (since empty multi-valued fields already have a blank one)
                if (this.IsMultiValued && this.GroupID == 0 && !hasMultipleDifferentValues && !isEmptyField)
                {
                    FieldValueViewModel fieldValue = CreateFieldValue(null, true, fieldValues.Count);
                    fieldValues.Add(fieldValue);
                }
                else if (values.Count == 0)
                {
                    FieldValueViewModel fieldValue = CreateFieldValue(null, false, fieldValues.Count);
                    fieldValues.Add(fieldValue);
                }
            }
            catch (Exception ex)
            {
                ex.HandleMetadataException();
            }
        }

        /// <summary>
        /// Clears and refills the existing collection instead of replacing it, so bindings and the
        /// CollectionChanged handler stay attached and each change goes through
        /// Values_CollectionChanged. The hasMultipleDifferentValues argument only shapes the new
        /// entries; the HasMultipleDifferentValues property keeps its value.
        /// </summary>
        public void UpdateFieldValues(List<object> values, bool hasMultipleDifferentValues)
        {
            ObservableCollectionEx<FieldValueViewModel> fieldValues = this.Values;
            fieldValues.Clear();

            LoadFieldValues(fieldValues, values, hasMultipleDifferentValues);
        }

        /// <summary>
        /// Each of the three lists is replaced only when the service reports the field in that
        /// role; otherwise the earlier list is kept. Only processes with ShowIcons set are listed.
        /// </summary>
        public void UpdateRealTimeProcessStatuses(IFieldProcessingService fieldProcessingService, string documentClass)
        {
            IEnumerable<FieldProcessInfo> lookupIn;
            if (fieldProcessingService.IsLookupField(documentClass, this.Name, out lookupIn))
            {
                List<string> tempList = new List<string>();

                foreach (var item in lookupIn)
                {
                    if (item.ShowIcons)
                    {
                        tempList.Add(item.Name);
                    }
                }

                this.ProcessesUsingThisFieldAsCriterion = tempList.AsReadOnly();
            }

            IEnumerable<FieldProcessInfo> outputTo;
            if (fieldProcessingService.IsOutputField(documentClass, this.Name, out outputTo))
            {
                List<string> tempList = new List<string>();

                foreach (var item in outputTo)
                {
                    if (item.ShowIcons)
                    {
                        tempList.Add(item.Name);
                    }
                }

                this.ProcessesSettingThisFieldsValue = tempList.AsReadOnly();
            }

            IEnumerable<FieldProcessInfo> verifyOutput;
            if (fieldProcessingService.IsVerifiedField(documentClass, this.Name, out verifyOutput))
            {
                List<string> tempList = new List<string>();

                foreach (var item in verifyOutput)
                {
                    if (item.ShowIcons)
                    {
                        tempList.Add(item.Name);
                    }
                }

                this.ProcessesThatVerifyThisField = tempList.AsReadOnly();
            }
        }

        /// <summary>
        /// CollectionChanged is detached before the clear, so clearing raises no
        /// DocumentFieldValuesChanged. The clear runs synchronously on the UI dispatcher because
        /// the collection is bound to the view.
        /// </summary>
        public void CleanUp()
        {
            this.values.CollectionChanged -= Values_CollectionChanged;
            this.eventAggregator.GetEvent<FieldValueValidationChangedEvent>().Unsubscribe(HandleFieldValueValidationChanged);
            this.eventAggregator.GetEvent<FieldValueRequest>().Unsubscribe(HandleFieldValueRequest);

            base.ClearErrors("Values");
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.Values.Clear();
            });
        }

        #endregion Public Methods

        #region Public Methods

        /// <summary>
        /// Leaves out blank placeholders but keeps null values held by non-blank entries;
        /// OnFieldValuesChanged sends this list out.
        /// </summary>
        public List<object> GetFieldValues()
        {
            List<object> fieldValues = new List<object>();
            foreach (var fieldValue in this.Values)
            {
                if (!fieldValue.IsBlankValueForMultivaluedField)
                {
                    fieldValues.Add(fieldValue.Value);
                }
            }

            return fieldValues;
        }

        /// <summary>
        /// The required check is skipped while values are mixed, because the entries then do not
        /// hold one shared value. Blob fields are exempt, and the error carries the field's focus
        /// path so it can be navigated to. If an exception is caught, the input counts as valid.
        /// </summary>
        protected override Result PerformValidation(string propertyName)
        {
            // Perform validations based on name of property which changed.
            if (propertyName == "Values")
            {
                if (!this.HasMultipleDifferentValues)
                {
                    try
                    {
                        var values = this.Values.Select(vm => vm.Value);
                        if (this.fieldDefinition.IsRequired || this.IsRequiredByTemplate)
                        {
                            if (this.fieldDefinition.Type != FieldType.Blob && FieldValueUtility.IsEmpty(values))
                            {
                                return new Result(new List<IValidationError> { new DocumentError(Resources.FieldValidation_BlankRequiredField, true, false, "Document.Field." + this.Name, 950) });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.HandleMetadataException();
                    }
                }
            }

            // Unless we have found an error, consider the input to be valid.
            return new Result(new List<IValidationError>());
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Besides the base notification, this refreshes ValidationErrors and tells subscribers
        /// that this field's validation state changed.
        /// </summary>
        protected override void OnErrorsChanged(string propertyName)
        {
            base.OnErrorsChanged(propertyName);
            this.OnPropertyChanged("ValidationErrors");

            this.eventAggregator.GetEvent<DocumentFieldValuesValidationChangedEvent>().Publish(this);
        }

        /// <summary>
        /// Subclasses can override this to create other entry types, such as
        /// DynamicFieldValueViewModel, which EnsureBlankValue checks for. Every entry made here
        /// reports edits through HandleFieldValueChanged.
        /// </summary>
        protected virtual FieldValueViewModel CreateFieldValue(object value, bool isBlank, int index)
        {
            FieldValueViewModel fieldValue = new FieldValueViewModel(this.FieldsService, this.FieldValidationService, this.EventAggregator, this.FieldDefinition, value, true, this.GroupID, this.isReadOnlyValues, isBlank, index);
            fieldValue.FieldValueChanged += HandleFieldValueChanged;

            return fieldValue;
        }

        /// <summary>
        /// Focus is sent to the entry after the deleted one before removal, and then indexes are
        /// renumbered to match positions. For example, deleting index 1 of [a, b, blank] targets
        /// [2], and the blank then becomes index 1. If the entry is not in the list, IndexOf gives
        /// -1, focus goes to [0] and nothing is removed.
        /// </summary>
        protected void DeleteFieldValue(FieldValueViewModel fieldValue)
        {
            try
            {
                var indexOfFieldValue = this.Values.IndexOf(fieldValue);
                int index = indexOfFieldValue + 1;
                FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}]", this.Name, index), null);
                this.Values.Remove(fieldValue);
                for (int i = 0; i < this.Values.Count; i++)
                {
                    this.Values[i].Index = i;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Once the user edits, the values are no longer treated as mixed, so the required check
        /// applies again on the next revalidation.
        /// </summary>
        protected void OnFieldValueEdited(FieldValueViewModel fieldValue)
        {
            this.HasMultipleDifferentValues = false;
            EnsureBlankValue(fieldValue);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every change revalidates, but adding a single blank placeholder is not a value change
        /// and raises no DocumentFieldValuesChanged. Resets and removals do raise it.
        /// </summary>
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                this.Revalidate("Values", false);

                if (e.NewItems != null && e.NewItems.Count == 1)
                {
                    var newFieldValue = e.NewItems[0] as FieldValueViewModel;
                    if (newFieldValue != null && newFieldValue.IsBlankValueForMultivaluedField)
                    {
                        return;
                    }
                }

                this.OnFieldValuesChanged();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// The Contains check ignores events from entries that were removed or cleared, whose
        /// handlers are still attached.
        /// </summary>
        protected void HandleFieldValueChanged(object sender, FieldValueViewModel fieldValue)
        {
            try
            {
                if (this.Values.Contains(fieldValue))
                {
                    this.EnsureBlankValue(fieldValue);

                    this.Revalidate("Values", false);

                    this.OnFieldValuesChanged();
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// An edited placeholder becomes a real value, and if no placeholder is left a new one is
        /// appended at index Count. For example, typing into the blank of [a, blank] appends a new
        /// blank at index 2. That Add revalidates but is not announced as a value change. A new
        /// dynamic entry copies the list values of the current last entry.
        /// </summary>
        private void EnsureBlankValue(FieldValueViewModel fieldValue)
        {
            if (this.IsMultiValued)
            {
                if (fieldValue.IsBlankValueForMultivaluedField)
                {
                    fieldValue.IsBlankValueForMultivaluedField = false;
                }

                if (!this.Values.Any(fv => fv.IsBlankValueForMultivaluedField))
                {
                    FieldValueViewModel newFieldValue = this.CreateFieldValue(null, true, this.Values.Count);
                    if (newFieldValue is DynamicFieldValueViewModel && Values.Count > 0 && Values[Values.Count - 1] is DynamicFieldValueViewModel lastElement)
                    {
                        //update to new list
                        ((DynamicFieldValueViewModel)newFieldValue).RefreshListValues(lastElement.DynamicListValues, false);
                    }
                    this.Values.Add(newFieldValue);
                }
            }
        }

        /// <summary>
        /// Only validation changes of this field's own entries are relayed as a field-level event.
        /// </summary>
        private void HandleFieldValueValidationChanged(FieldValueViewModel fieldValue)
        {
            if (this.Values.Contains(fieldValue))
            {
                this.eventAggregator.GetEvent<DocumentFieldValuesValidationChangedEvent>().Publish(this);
            }
        }

        /// <summary>
        /// The Field gets a new snapshot list from GetFieldValues each time, so later edits do not
        /// change what listeners received.
        /// </summary>
        private void OnFieldValuesChanged()
        {
            var fieldValues = this.GetFieldValues();
            Field field = new Field(this.fieldDefinition.Name, fieldValues, true);

            if (this.DocumentFieldValuesChanged != null)
            {
                this.DocumentFieldValuesChanged(this, field);
            }
        }

        /// <summary>
        /// Every field receives every request through the aggregator, so requests for other names
        /// are ignored. Unrecognised request kinds are left unhandled. The navigation requests are
        /// marked handled even when nobody subscribes to the matching event.
        /// </summary>
        private void HandleFieldValueRequest(FieldValueRequestArgs e)
        {
            try
            {
                if (this.Name != e.FieldName)
                {
                    return;
                }

                if (e.Request == FieldValueRequestArgs.FieldValueRequest.DeleteValue)
                {
                    this.DeleteFieldValue(e.FieldValue);
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.NotifyValueEdited)
                {
                    this.OnFieldValueEdited(e.FieldValue);
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.NotifyValueGotFocus)
                {
                    // Setting the service's current field makes IsCurrentField true for this field
                    // name.
                    if (this.fieldsService != null)
                    {
                        this.fieldsService.CurrentField = this.Name;
                    }
                    this.OnPropertyChanged("ContainsFocus");
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.NotifyValueLostFocus)
                {
                    this.OnPropertyChanged("ContainsFocus");
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.IsFieldTheCurrentField)
                {
                    e.ReturnValue = this.IsCurrentField;
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.IsFieldTheDefaultField)
                {
                    e.ReturnValue = this.IsDefaultField;
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.MoveFocusToNextFieldValue)
                {
                    if (this.NextFieldNavigationRequest != null)
                    {
                        this.NextFieldNavigationRequest.Invoke(this, e);
                    }
                    e.Handled = true;
                }
                else if (e.Request == FieldValueRequestArgs.FieldValueRequest.MoveFocusToPreviousFieldValue)
                {
                    if (this.PreviousFieldNavigationRequest != null)
                    {
                        this.PreviousFieldNavigationRequest.Invoke(this, e);
                    }
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        public event EventHandler<FieldValueRequestArgs> NextFieldNavigationRequest;

        /// <summary>
        /// ContainsFocus depends on ValidationButtonHasFocus, so a change to the button focus is
        /// forwarded as a ContainsFocus change.
        /// </summary>
        private void Field_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValidationButtonHasFocus")
            {
                this.OnPropertyChanged("ContainsFocus");
            }
        }

        public event EventHandler<FieldValueRequestArgs> PreviousFieldNavigationRequest;
        #endregion Private Methods
        #region Generate ToolTip
        /// <summary>
        /// Built once in the constructor: the name, then a type line, then constraint and format
        /// lines only when they are not empty.
        /// </summary>
        private void GenerateTooltip()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(this.fieldDefinition.Name);
            sb.AppendLine();
            sb.AppendFormat(Resources.Field_ToolTip_Type, fieldDefinition.GetFieldTypeDisplayName());
            if (!string.IsNullOrEmpty(this.fieldDefinition.Regex))
            {
                sb.AppendLine();
                sb.AppendFormat(Resources.Field_ToolTip_Constraint, this.fieldDefinition.Regex);
            }

            if (!string.IsNullOrEmpty(this.fieldDefinition.Format))
            {
                sb.AppendLine();
                sb.AppendFormat(Resources.Field_ToolTip_Format, this.fieldDefinition.Format);
            }

            this.Tooltip = sb.ToString();
        }
        #endregion
    }
}
