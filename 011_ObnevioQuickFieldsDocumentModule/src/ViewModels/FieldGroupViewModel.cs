/*
 * One row of a repeating field group. The constructor clones each template field view model with
 * the value at the same position, subscribes to the clones' change events and forwards them to the
 * owning FieldGroupCollectionViewModel with a row index. The four group commands call methods on
 * that collection, passing the group as the command parameter. The collection drives the Can flags
 * through their internal setters, and the getters mask those flags with the read-only setting.
 */
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.ExceptionHandling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class FieldGroupViewModel : BindableBase
    {
        private FieldGroupCollectionViewModel fieldGroupCollectionViewModel;
        private readonly List<IFieldViewModel> fields = new List<IFieldViewModel>();
        private bool isReadOnly;
        private bool canAddFieldGroup;
        private bool canRemoveFieldGroup;
        private bool canMoveUpFieldGroup;
        private bool canMoveDownFieldGroup;

        public FieldGroupViewModel(IEnumerable<IFieldViewModel> fieldViewModels, FieldGroupCollectionViewModel collectionViewModel, IEnumerable<object> fieldValues, bool isReadOnly, bool refreshList = false)
        {
            int i = 0;
            foreach (IFieldViewModel viewModel in fieldViewModels)
            {
                // Values pair with fields by position, and when there are fewer values than fields
                // the remaining clones get null. For example, three fields and two values leave
                // the third clone empty.
                var value = fieldValues != null && i < fieldValues.Count() ? fieldValues.ElementAt(i++) : null;
                // Each source view model must be a FieldViewModel, or this cast throws.
                var clone = ((FieldViewModel)viewModel).Clone(value);
                if (refreshList)
                {
                    var dynamicField = clone as DynamicFieldViewModel;
                    if (dynamicField != null)
                    {
                        // Dynamic fields load their choices with an empty set of current field
                        // values. RefreshListValues is async void, so the clone is added to the
                        // row before its list arrives.
                        dynamicField.RefreshListValues(new FieldCollection());
                    }
                }

                // The handler is attached to the clone, so edits in this row are reported through
                // this group.
                clone.DocumentFieldValuesChanged += viewModel_DocumentFieldValuesChanged;
                this.fields.Add(clone);
            }
            this.isReadOnly = isReadOnly;

            this.fieldGroupCollectionViewModel = collectionViewModel;
            this.AddGroupCommand = new DelegateCommand<FieldGroupViewModel>(this.fieldGroupCollectionViewModel.AddGroup);
            this.DeleteGroupCommand = new DelegateCommand<FieldGroupViewModel>(this.fieldGroupCollectionViewModel.DeleteGroup);
            this.MoveDownGroupCommand = new DelegateCommand<FieldGroupViewModel>(this.fieldGroupCollectionViewModel.MoveDownGroup);
            this.MoveUpGroupCommand = new DelegateCommand<FieldGroupViewModel>(this.fieldGroupCollectionViewModel.MoveUpGroup);

            OnPropertyChanged("Fields");
        }

        public int Index
        {
            set
            {
                // The first value of each clone receives the row index, which revalidates it and
                // changes its FocusTargetID. Every clone must therefore have at least one value.
                foreach (var fieldViewModel in this.fields)
                {
                    fieldViewModel.Values[0].Index = value;
                }
            }
        }

        /// <summary>
        /// Fields
        /// </summary>
        public IEnumerable<IFieldViewModel> Fields
        {
            get { return this.fields; }
        }

        /// <summary>
        /// Gets if adding a group is possible
        /// </summary>
        public bool CanAddFieldGroup
        {
            get { return this.canAddFieldGroup && !this.isReadOnly; }
            internal set { this.SetProperty(ref this.canAddFieldGroup, value); }
        }

        /// <summary>
        /// Gets if deleting the group is possible
        /// </summary>
        public bool CanRemoveFieldGroup
        {
            get { return this.canRemoveFieldGroup && !this.isReadOnly; }
            internal set { this.SetProperty(ref this.canRemoveFieldGroup, value); }
        }

        /// <summary>
        /// Gets if moving up the group is possible
        /// </summary>
        public bool CanMoveUpFieldGroup
        {
            get { return this.canMoveUpFieldGroup && !this.isReadOnly; }
            internal set { this.SetProperty(ref this.canMoveUpFieldGroup, value); }
        }

        /// <summary>
        /// Gets if moving down the group is possible
        /// </summary>
        public bool CanMoveDownFieldGroup
        {
            get { return this.canMoveDownFieldGroup && !this.isReadOnly; }
            internal set { this.SetProperty(ref this.canMoveDownFieldGroup, value); }
        }

        /// <summary>
        /// Deletes the group
        /// </summary>
        public DelegateCommand<FieldGroupViewModel> DeleteGroupCommand { get; private set; }

        /// <summary>
        /// Adds a group
        /// </summary>
        public DelegateCommand<FieldGroupViewModel> AddGroupCommand { get; private set; }

        /// <summary>
        /// Moves up a fields group
        /// </summary>
        public DelegateCommand<FieldGroupViewModel> MoveUpGroupCommand { get; private set; }

        /// <summary>
        /// Moves down a fields group
        /// </summary>
        public DelegateCommand<FieldGroupViewModel> MoveDownGroupCommand { get; private set; }

        private void viewModel_DocumentFieldValuesChanged(object sender, Field e)
        {
            try
            {
                // An event index of -1 is replaced by the index of the first field's first value,
                // which holds the last row number given to Index.
                int index = e.Index == -1 ? this.fields[0].Values[0].Index : e.Index;
                this.fieldGroupCollectionViewModel.NotifyFieldChange(e.Name, index);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
    }
}
