/*
 * Presents one value of a dynamic list field. RefreshListValues takes freshly loaded choices, may
 * adjust the current Value to fit them, replaces the bound DynamicListValues on the UI thread and
 * then revalidates. The loaded list is kept in a field so that PerformValidation can pass it to
 * the validation service. Validation therefore checks against the list from the last refresh, or
 * null before the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class DynamicFieldValueViewModel : FieldValueViewModel
    {
        private IEnumerable<string> listValues;

        public DynamicFieldValueViewModel(IFieldsService fieldsService, IDocumentValidationService fieldValidationService, IEventAggregator eventAggregator, FieldDefinition field, object value, int groupID, bool isBlankMVField = false, int index = -1)
            : base(fieldsService, fieldValidationService, eventAggregator, field, value, false, groupID, false, isBlankMVField, index)
        {
            this.DynamicListValues = new ObservableCollectionEx<string>();
        }

        public ObservableCollectionEx<string> DynamicListValues { get; private set; }

        public void RefreshListValues(IEnumerable<string> listValues, bool valuesDependOnAnotherField)
        {
            try
            {
                this.listValues = listValues;
                var newListValues = new List<string>();
                newListValues.AddRange(listValues);
                // A dependent list replaces the choices outright, so a value that no longer fits
                // is changed or cleared. An independent list keeps the current value by appending
                // it to the displayed choices.
                if (valuesDependOnAnotherField)
                {
                    // With exactly two choices the value is forced onto one of them. For choices A
                    // and B and a null or unlisted value, Value becomes B, which also raises
                    // FieldValueChanged through the base setter.
                    if (newListValues.Count == 2)
                    {
                        // empty is not an option since list has 2 values
                        if (FieldValueUtility.IsEmpty(this.Value) || !((IEnumerable<object>)newListValues).Contains(this.Value))
                        {
                            this.Value = newListValues.Last();
                        }
                    }
                    else if (this.Value is string && !this.listValues.Contains(this.Value as string))
                    {
                        this.Value = null;
                    }
                }
                else
                {
                    if (this.Value is string && !listValues.Contains(this.Value as string))
                    {
                        newListValues.Add(this.Value as string);
                    }
                }

                // The bound collection is replaced through the application dispatcher so the
                // change happens on the UI thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.DynamicListValues.ReplaceItems(newListValues);
                }));

                this.Revalidate("Value", false);
            }
            catch (Exception ex)
            {
                ex.HandleMetadataException();
            }
        }

        protected override ValidatableBindableBase.Result PerformValidation(string propertyName)
        {
            try
            {
                if (propertyName == "Value")
                {
                    return new ValidatableBindableBase.Result(new List<IValidationError>(this.FieldValidationService.ValidateField(this.FieldDefinition, this.Value, this.FieldDefinition.IsRequired, true, this.listValues)));
                }
            }
            catch (Exception ex)
            {
                ex.HandleMetadataException();
            }

            return new ValidatableBindableBase.Result(new List<IValidationError>());
        }
    }
}
