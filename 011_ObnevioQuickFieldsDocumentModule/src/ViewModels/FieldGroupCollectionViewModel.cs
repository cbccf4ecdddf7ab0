/*
 * Presents a set of field view models as a repeating group, where each row (a FieldGroupViewModel)
 * holds one value per field. The constructor builds the rows and subscribes to the fields'
 * navigation events. The add, delete and move methods reshape the row list, renumber the rows and
 * refresh the enable flags around the row they touched. They then raise DocumentFieldValuesChanged
 * once per field, carrying that field's values across all rows. groupValues is a flat cache of
 * every row's value view models; Values fills it lazily, and AddGroup and DeleteGroup keep it in
 * step. Navigation runs across a row, wraps to the next or previous row, and leaves the group
 * through its own events only at the first or last cell.
 */
using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.DocumentModule.Views;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class FieldGroupCollectionViewModel : ValidatableBindableBase, IFieldViewModel
    {
        public event EventHandler<Field> DocumentFieldValuesChanged;

        public event EventHandler<FieldValueRequestArgs> NextFieldNavigationRequest;

        public event EventHandler<FieldValueRequestArgs> PreviousFieldNavigationRequest;

        private readonly int groupID;
        /// <summary>
        /// Field definitions in display order; index 0 decides how many rows are built, and
        /// position lookups by name drive navigation.
        /// </summary>
        private readonly List<IFieldViewModel> fieldDefinitions;
        private IFieldViewModel nextField;
        private IFieldViewModel previousField;
        private ObservableCollection<FieldGroupViewModel> fieldGroups = new ObservableCollection<FieldGroupViewModel>();
        /// <summary>
        /// Value view models of all rows in one list, filled on a read of Values while empty and
        /// then added to or removed from instead of rebuilt.
        /// </summary>
        private ObservableCollectionEx<FieldValueViewModel> groupValues = new ObservableCollectionEx<FieldValueViewModel>();

        public FieldGroupCollectionViewModel(IEnumerable<IFieldViewModel> fieldViewModels, int groupID, string groupName)
        {
            this.groupID = groupID;
            this.GroupName = groupName;
            this.fieldDefinitions = new List<IFieldViewModel>(fieldViewModels);
            // One field with mixed values marks the whole group as mixed: IsReadOnly becomes true
            // and the rows are built with empty strings instead of stored values.
            this.HasMultipleDifferentValues = fieldViewModels.Any(f => f.HasMultipleDifferentValues);
            // Must come after fieldDefinitions and HasMultipleDifferentValues are set, because the
            // row values and the read-only flag are read from them.
            this.InitializeFieldGroups();
        }

        public int GroupID
        {
            get
            {
                return groupID;
            }
        }

        public string GroupName { get; private set; }

        public bool HasGroupName
        {
            get
            {
                return !string.IsNullOrEmpty(GroupName);
            }
        }

        public ObservableCollection<FieldGroupViewModel> FieldGroups
        {
            get
            {
                return fieldGroups;
            }
        }

        /// <summary>
        /// The first row (index 0), or a row that is not in the list (IndexOf gives -1), leaves
        /// everything unchanged; otherwise rows are renumbered and the moved row and its new
        /// neighbours get fresh flags before the change is published.
        /// </summary>
        public void MoveUpGroup(FieldGroupViewModel group)
        {
            try
            {
                int index = fieldGroups.IndexOf(group);
                if ((index - 1) >= 0)
                {
                    fieldGroups.Move(index, index - 1);
                    UpdateGroupIndices();
                    UpdateButtons(group);
                    NotifyFieldGroupChange();
                }
            }
            catch(Exception e)
            {
                e.HandleApplicationException();
            }
        }

        public void MoveDownGroup(FieldGroupViewModel group)
        {
            try
            {
                int index = fieldGroups.IndexOf(group);
                if ((index + 1) < fieldGroups.Count)
                {
                    fieldGroups.Move(index, index + 1);
                    UpdateGroupIndices();
                    UpdateButtons(group);
                    NotifyFieldGroupChange();
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        public void DeleteGroup(FieldGroupViewModel group)
        {
            try
            {
                // Read before removal so that the row sliding into this position can have its
                // flags refreshed.
                int index = fieldGroups.IndexOf(group);
                FieldGroups.Remove(group);
                int count = fieldGroups.Count;
                // The removed row's value view models also leave the flat cache, so Values and
                // GetFieldValues() stop reporting them.
                foreach (IFieldViewModel fieldViewModel in group.Fields)
                {
                    foreach (FieldValueViewModel vm in fieldViewModel.Values)
                    {
                        groupValues.Remove(vm);
                    }
                }
                UpdateGroupIndices();
                // Clamps to the new last row when the last row was deleted: with 3 rows, deleting
                // index 2 leaves count 2, so row 1 is refreshed.
                UpdateButtons(fieldGroups[index > (count - 1) ? (count - 1) : index]);
                NotifyFieldGroupChange();
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        public void AddGroup(FieldGroupViewModel group)
        {
            try
            {
                int index = fieldGroups.IndexOf(group);
                // Built with null values and true as the last argument, unlike constructor rows,
                // and it shares this group's field definitions and read-only state.
                FieldGroupViewModel newGroup = new FieldGroupViewModel(Fields, this, null, IsReadOnly, true);
                foreach (IFieldViewModel fieldViewModel in newGroup.Fields)
                {
                    foreach (FieldValueViewModel vm in fieldViewModel.Values)
                    {
                        // Appended at the end of the flat cache, whatever position the row takes.
                        groupValues.Add(vm);
                    }
                }
                // The new row goes right after the given one: with rows 0..3, adding after row 1
                // inserts at 2 and shifts the rest down before renumbering. If the row is not
                // found, IndexOf gives -1, and the new row goes to the front of a non-empty list.
                if (index == (fieldGroups.Count - 1))
                {
                    FieldGroups.Add(newGroup);
                }
                else
                {
                    FieldGroups.Insert(index + 1, newGroup);
                }
                UpdateGroupIndices();
                UpdateButtons(newGroup);
                NotifyFieldGroupChange();
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Raises one event per field name, each carrying that field's values from every row with
        /// true as the third argument; NotifyFieldChange passes a row index in that place instead.
        /// Nothing runs when there are no subscribers.
        /// </summary>
        public void NotifyFieldGroupChange()
        {
            try
            {
                if (DocumentFieldValuesChanged != null)
                {
                    foreach (string fieldName in FieldNames)
                    {
                        object values = GetFieldValues(fieldName);
                        DocumentFieldValuesChanged(this, new Field(fieldName, values, true));
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        public void NotifyFieldChange(string fieldName, int index)
        {
            try
            {
                if (DocumentFieldValuesChanged != null)
                {
                    object values = GetFieldValues(fieldName);
                    DocumentFieldValuesChanged(this, new Field(fieldName, values, index));
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Takes only the first value of the named field in each row, using an empty string when
        /// that row has none; a row without such a field adds nothing. Example: rows whose "Amount"
        /// values are 5, none and 7 give [5, "", 7].
        /// </summary>
        public List<object> GetFieldValues(string fieldName)
        {
            List<object> values = new List<object>();
            foreach (FieldGroupViewModel group in FieldGroups)
            {
                IFieldViewModel field = group.Fields.FirstOrDefault(f => f.Name == fieldName);
                if (field != null)
                {
                    List<object> fieldValues = field.GetFieldValues();
                    if (fieldValues != null && fieldValues.Count > 0)
                    {
                        values.Add(fieldValues[0]);
                    }
                    else
                    {
                        values.Add(string.Empty);
                    }
                }
            }
            return values;
        }

        public string Name
        {
            get
            {
                // Also used as the FieldName of navigation requests that this group forwards
                // outward, e.g. "Group: 3".
                return string.Format("Group: {0}", this.GroupID);
            }
        }

        public bool IsHidden
        {
            get { return false; }
        }

        public bool IsEmpty
        {
            get { return false; }
        }

        public bool IsMultiValued
        {
            get { return false; }
        }

        public bool IsRequiredByTemplate { get; set; }

        public DelegateCommand<MouseButtonEventArgs> SelectFirstValueCommand { get; private set; }

        public string Tooltip
        {
            get { return string.Empty; }
        }

        public IEnumerable ValidationErrors
        {
            get
            {
                return new List<ValidationErrorViewModel>();
            }
        }

        public int RankWithinDocClass
        {
            get { return 1; }
        }

        public int RankWithinTemplate { get; set; }

        public bool IsTemplateField { get; set; }

        public bool IsZoomField
        {
            get { return false; }
        }

        public string Constraint
        {
            get { return string.Empty; }
        }

        public bool IsUnverified { get; set; }

        public bool IsDefaultField { get; set; }

        public bool IsCurrentField
        {
            get { return false; }
        }

        public bool IsValueDefault
        {
            get { return false; }
        }

        /// <summary>
        /// Passed to each row when that row is created.
        /// </summary>
        public bool IsReadOnly
        {
            get { return HasMultipleDifferentValues; }
        }

        public IFieldViewModel NextField
        {
            get
            {
                return nextField;
            }
            set
            {
                // With no fields, only the stored link changes.
                int fieldCount = fieldDefinitions.Count;
                nextField = value;
                if (fieldCount > 0)
                {
                    if (value is FieldGroupCollectionViewModel)
                    {
                        FieldGroupCollectionViewModel nestedField = (FieldGroupCollectionViewModel)value;
                        nestedField.Fields.Last().NextField = value;
                    }
                    else
                    {
                        fieldDefinitions[fieldCount - 1].NextField = value;
                    }
                    // Links every visible, editable field to the next one and wraps the last back
                    // to the first; if the last definition is itself visible and editable, this
                    // replaces its link to value.
                    InitializeNextFieldProperties(fieldDefinitions);
                }
            }
        }

        public IFieldViewModel PreviousField
        {
            get
            {
                return previousField;
            }
            set
            {
                int fieldCount = fieldDefinitions.Count;
                previousField = value;
                if (fieldCount > 0)
                {
                    if (value is FieldGroupCollectionViewModel)
                    {
                        FieldGroupCollectionViewModel nestedField = (FieldGroupCollectionViewModel)value;
                        nestedField.Fields.First().PreviousField = value;

                    }
                    else
                    {
                        fieldDefinitions[0].PreviousField = value;
                    }
                    // Same ring rebuild backwards; a visible, editable first field gets its link
                    // to value replaced by the wrap to the last field.
                    InitializePreviousFieldProperties(fieldDefinitions);
                }
            }
        }

        public bool HasMultipleDifferentValues { get; set; }

        public ReadOnlyCollection<string> ProcessesUsingThisFieldAsCriterion
        {
            get
            {
                return new ReadOnlyCollection<string>(new List<string>());
            }
        }

        public ReadOnlyCollection<string> ProcessesSettingThisFieldsValue
        {
            get
            {
                return new ReadOnlyCollection<string>(new List<string>());
            }
        }

        public string NameWithIsRequiredAsterisk
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Filled from every row's fields when empty, so repeated reads return the same instance.
        /// Mixed groups blank each value before caching it, writing the empty string into the value
        /// view model itself.
        /// </summary>
        public ObservableCollectionEx<FieldValueViewModel> Values
        {
            get
            {
                if (groupValues.Count == 0)
                {
                    foreach (FieldGroupViewModel group in fieldGroups)
                    {
                        foreach (IFieldViewModel fieldViewModel in group.Fields)
                        {
                            foreach (FieldValueViewModel fieldVM in fieldViewModel.Values)
                            {
                                if (this.HasMultipleDifferentValues)
                                {
                                    fieldVM.Value = string.Empty;
                                }
                                groupValues.Add(fieldVM);
                            }
                        }
                    }
                }
                return groupValues;
            }
        }

        public IEnumerable<IFieldViewModel> Fields
        {
            get
            {
                return fieldDefinitions;
            }
        }

        public IEnumerable<string> FieldNames
        {
            get
            {
                return fieldDefinitions.Select(f => f.Name);
            }
        }

        /// <summary>
        /// Reads the cache in cache order, so this is empty until Values or AddGroup has filled it.
        /// </summary>
        public List<object> GetFieldValues()
        {
            List<object> values = new List<object>();
            foreach (FieldValueViewModel value in groupValues)
            {
                values.Add(value.Value);
            }
            return values;
        }

        public void UpdateFieldValues(List<object> values, bool hasMultipleDifferentValues)
        {
        }

        public void CleanUp()
        {
        }

        protected override Result PerformValidation(string propertyName)
        {
            return new Result(validationErrors: new List<IValidationError>());
        }

        private void InitializeFieldGroups()
        {
            if (fieldDefinitions.Count > 0)
            {
                // The first field's value count sets the row count. Fields with fewer values fill
                // the missing cells with empty strings, and values beyond that count get no row:
                // first field 2 values, second 3 gives two rows.
                int maxValueCount = fieldDefinitions[0].Values.Count;
                for (int i = 0; i < maxValueCount; i++)
                {
                    List<object> values = new List<object>();
                    foreach (IFieldViewModel field in fieldDefinitions)
                    {
                        if (i < field.Values.Count && !HasMultipleDifferentValues)
                        {
                            values.Add(field.Values[i].Value);
                        }
                        else
                        {
                            values.Add(string.Empty);
                        }

                        // Subscribing only during row 0 attaches each handler once per field; when
                        // the first field has no values, no row is built and nothing is
                        // subscribed.
                        if (i == 0)
                        {
                            field.NextFieldNavigationRequest += Process_NextFieldNavigationRequest;
                            field.PreviousFieldNavigationRequest += Process_PreviousFieldNavigationRequest;
                        }
                    }
                    FieldGroupViewModel group = new FieldGroupViewModel(Fields, this, values, IsReadOnly, false);
                    group.Index = i;
                    fieldGroups.Add(group);

                    // Runs while rows are still being added, so the count grows call by call. Each
                    // call also refreshes the row above: adding row 2 of 3 gives row 1 CanMoveDown
                    // true and row 2 false.
                    UpdateButtons(group);
                }
            }
        }

        /// <summary>
        /// The very first cell (first field, row 0) is forwarded outward under this group's Name.
        /// Otherwise focus moves left in the same row, or from the first field to the last field of
        /// the row above. With fields A, B, C in group 4, Previous from A in row 2 targets
        /// "Document.Field.C[1].Group4". e.Handled is not set here.
        /// </summary>
        private void Process_PreviousFieldNavigationRequest(object sender, FieldValueRequestArgs e)
        {
            int index = fieldDefinitions.FindIndex(f => f.Name == e.FieldName);
            if (index == 0 && e.FieldValue.Index == 0)
            {
                if (this.PreviousFieldNavigationRequest != null)
                {
                    FieldValueRequestArgs args = new FieldValueRequestArgs(this.Name, e.FieldValue, e.Request);
                    PreviousFieldNavigationRequest(this, args);
                }
            }
            else
            {
                if (index > 0)
                {
                    IFieldViewModel prevField = fieldDefinitions[index - 1];
                    FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}].Group{2}", prevField.Name, e.FieldValue.Index, GroupID));
                }
                else
                {
                    IFieldViewModel lastField = fieldDefinitions[fieldDefinitions.Count - 1];
                    FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}].Group{2}", lastField.Name, e.FieldValue.Index - 1, GroupID));
                }
            }
        }

        /// <summary>
        /// Unknown field names are ignored and left unhandled. The last field in the last row is
        /// forwarded outward, and the last field in another row jumps to the first field of the
        /// next row; any other field moves right. With fields A, B, C and three rows, Next from C
        /// in row 0 targets A[1].
        /// </summary>
        private void Process_NextFieldNavigationRequest(object sender, FieldValueRequestArgs e)
        {
            int index = fieldDefinitions.FindIndex(f => f.Name == e.FieldName);
            if (index == -1)
            {
                return;
            }
            if (index == fieldDefinitions.Count - 1)
            {
                // Final field
                if (e.FieldValue.Index == (fieldGroups.Count - 1))
                {
                    if (NextFieldNavigationRequest != null)
                    {
                        FieldValueRequestArgs args = new FieldValueRequestArgs(this.Name, e.FieldValue, e.Request);
                        NextFieldNavigationRequest(this, args);
                    }
                }
                else
                {
                    IFieldViewModel firstField = fieldDefinitions[0];
                    FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}].Group{2}", firstField.Name, e.FieldValue.Index + 1, GroupID));
                }
            }
            else
            {
                IFieldViewModel nextField = fieldDefinitions[index + 1];
                FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}].Group{2}", nextField.Name, e.FieldValue.Index, GroupID));
            }
            // Set on every path that gets here, including an outward forward that had no
            // subscriber.
            e.Handled = true;
        }

        /// <summary>
        /// Rewrites Index to match list position, 0..n-1; must follow every reorder, insert or
        /// removal.
        /// </summary>
        private void UpdateGroupIndices()
        {
            int index = 0;
            foreach (FieldGroupViewModel group in fieldGroups)
            {
                group.Index = index++;
            }
        }

        /// <summary>
        /// Only this row and its immediate neighbours are recomputed; rows further away keep their
        /// earlier flags. A sole row may add but not remove or move.
        /// </summary>
        private void UpdateButtons(FieldGroupViewModel fieldGroup)
        {
            int groupIndex = fieldGroups.IndexOf(fieldGroup);
            int fieldGroupCount = FieldGroups.Count;

            fieldGroup.CanAddFieldGroup = true;
            fieldGroup.CanRemoveFieldGroup = (fieldGroupCount > 1);
            fieldGroup.CanMoveUpFieldGroup = (fieldGroupCount > 1 && groupIndex > 0);
            fieldGroup.CanMoveDownFieldGroup = (fieldGroupCount > 1 && !(groupIndex == (fieldGroupCount - 1)));

            // adjacent field group above
            int indexUp = (groupIndex - 1);
            int indexDown = (groupIndex + 1);
            // An existing neighbour means at least two rows, so it can always be removed; the row
            // above can always move down and the row below can always move up.
            if (indexUp >= 0)
            {
                FieldGroupViewModel upFieldGroup = fieldGroups.ElementAt(indexUp);
                upFieldGroup.CanAddFieldGroup = true;
                upFieldGroup.CanRemoveFieldGroup = true;
                upFieldGroup.CanMoveUpFieldGroup = (indexUp > 0);
                upFieldGroup.CanMoveDownFieldGroup = true;
            }
            if (indexDown < fieldGroupCount)
            {
                FieldGroupViewModel downGroup = fieldGroups.ElementAt(indexDown);
                downGroup.CanAddFieldGroup = true;
                downGroup.CanRemoveFieldGroup = true;
                downGroup.CanMoveUpFieldGroup = true;
                // With 4 rows and groupIndex 2, the row below is index 3; 3 < 3 is false, so it
                // cannot move down.
                downGroup.CanMoveDownFieldGroup = indexDown < fieldGroupCount - 1;
            }
        }

        /// <summary>
        /// Modulo ring: three visible, editable fields link 0→1, 1→2, 2→0. With none the loop never
        /// runs, and a single field points to itself.
        /// </summary>
        private void InitializeNextFieldProperties(List<IFieldViewModel> fields)
        {
            List<IFieldViewModel> visibleFields = new List<IFieldViewModel>(fields.Where((IFieldViewModel field) => !field.IsHidden && !field.IsReadOnly));
            for (int i = 0; i < visibleFields.Count; i++)
            {
                int next = (i + 1) % (visibleFields.Count);
                visibleFields[i].NextField = visibleFields[next];
            }
        }

        private void InitializePreviousFieldProperties(List<IFieldViewModel> fields)
        {
            List<IFieldViewModel> visibleFields = new List<IFieldViewModel>(fields.Where((IFieldViewModel field) => !field.IsHidden && !field.IsReadOnly));
            for (int i = 0; i < visibleFields.Count; i++)
            {
                // Adding Count before the modulo keeps the result non-negative: with three fields,
                // index 0 gets 2.
                int prev = (i - 1 + visibleFields.Count) % (visibleFields.Count);
                visibleFields[i].PreviousField = visibleFields[prev];
            }
        }
    }
}
