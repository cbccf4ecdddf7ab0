/*
 * Field-level view model for a dynamic list field. It keeps the template and the names of the
 * fields its choices depend on, fetches new choices from the fields service and pushes them into
 * each of its value view models. CreateFieldValue builds only DynamicFieldValueViewModel
 * instances, which is what lets RefreshListValues cast every entry of Values.
 */
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ViewModels;
using System.Collections.Generic;
using System;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.ObjectModel;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Connection.Utilities;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class DynamicFieldViewModel : FieldViewModel
    {
        private readonly string template;
        public DynamicFieldViewModel(IFieldsService fieldsService, IDocumentValidationService fieldValidationService, IEventAggregator eventAggregator, string connectionID, FieldDefinition field, List<object> values, bool hasMultipleDifferentValues, bool isRequiredByTemplate, IList<string> dependencies, int groupID, string template)
            : base(fieldsService, fieldValidationService, eventAggregator, connectionID, field, values, hasMultipleDifferentValues, isRequiredByTemplate, groupID)
        {
            this.template = template;
            this.FieldDependencies = new ReadOnlyCollection<string>(dependencies);
        }

        public IReadOnlyList<string> FieldDependencies { get; private set; }

        /// <summary>
        /// Declared async void, so callers cannot await it and it returns at the first await.
        /// Failures are passed to the metadata exception handler inside the method.
        /// </summary>
        public async void RefreshListValues(FieldCollection currentFieldValues)
        {
            try
            {
                //load new listvalues here
                var newListValues = await FieldsService.GetDynamicListValues(ConnectionName, this.template, Name, FieldDependencies, currentFieldValues);
                foreach (var value in Values)
                {
                    var dynamicFieldValue = (DynamicFieldValueViewModel)value;
                    // A value is refreshed only when FieldValueUtility reports a difference from
                    // its ListValues. Any dependency at all marks the list as dependent, which
                    // lets the value view model change its Value.
                    if (FieldValueUtility.FieldValueDiffers(newListValues, dynamicFieldValue.ListValues))
                    {
                        dynamicFieldValue.RefreshListValues(newListValues, FieldDependencies.Count > 0);
                    }
                }
                this.Revalidate("Values", false);
            }
            catch (Exception ex)
            {
                ex.HandleMetadataException();
            }
        }

        public override IFieldViewModel Clone(object fieldValue)
        {
            // The clone holds just the given value and gets its own copy of the dependency names,
            // since the ReadOnlyCollection built in the constructor wraps the list it receives.
            return new DynamicFieldViewModel(FieldsService, FieldValidationService, EventAggregator, ConnectionName, FieldDefinition, new List<object>() { fieldValue }, HasMultipleDifferentValues, IsRequiredByTemplate, new List<string>(FieldDependencies), GroupID, this.template);
        }

        protected override FieldValueViewModel CreateFieldValue(object value, bool isBlank, int index)
        {
            var fieldValueViewModel = new DynamicFieldValueViewModel(FieldsService, FieldValidationService, EventAggregator, FieldDefinition, value, GroupID, isBlank, index);
            fieldValueViewModel.FieldValueChanged += HandleFieldValueChanged;
            return fieldValueViewModel;
        }
    }
}
