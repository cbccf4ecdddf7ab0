/*
 * Declares what a document field's view model must expose: display and validation state, template
 * rank and flags, links to neighbouring fields, its value collection with read and update calls, a
 * cleanup call, and events for value changes and navigation requests.
 */
using Microsoft.Practices.Prism.Commands;
using Obnevio.QuickFields.DocumentModule.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Models = Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public interface IFieldViewModel
    {
        string Name { get; }

        bool IsHidden { get; }

        DelegateCommand<MouseButtonEventArgs> SelectFirstValueCommand { get; }

        string Tooltip { get; }

        bool HasErrors { get; }

        /// <summary>
        /// The errors are a non-generic IEnumerable, so their element type is not declared.
        /// </summary>
        IEnumerable ValidationErrors { get; }

        int RankWithinDocClass { get; }

        int RankWithinTemplate { get; set; }

        bool IsTemplateField { get; set; }

        bool IsRequiredByTemplate { get; set; }

        bool IsZoomField { get; }

        bool IsValueDefault { get; }

        string Constraint { get; }

        bool IsUnverified { get; set; }

        bool IsDefaultField { get; set; }

        bool IsCurrentField { get; }

        bool IsReadOnly { get; }

        bool IsMultiValued { get; }

        bool IsEmpty { get; }

        /// <summary>
        /// This link and PreviousField are both settable, so whoever builds the field list can
        /// chain fields in both directions.
        /// </summary>
        IFieldViewModel NextField { get; set; }

        IFieldViewModel PreviousField { get; set; }

        bool HasMultipleDifferentValues { get; set; }

        int GroupID { get; }

        ReadOnlyCollection<string> ProcessesUsingThisFieldAsCriterion { get; }

        ReadOnlyCollection<string> ProcessesSettingThisFieldsValue { get; }

        string NameWithIsRequiredAsterisk { get; }

        ObservableCollectionEx<FieldValueViewModel> Values { get; }

        List<object> GetFieldValues();

        /// <summary>
        /// Takes the new values as an untyped object list, together with the flag that
        /// HasMultipleDifferentValues also exposes.
        /// </summary>
        void UpdateFieldValues(List<object> values, bool hasMultipleDifferentValues);

        void CleanUp();

        event EventHandler<Models.Field> DocumentFieldValuesChanged;

        event EventHandler<FieldValueRequestArgs> NextFieldNavigationRequest;

        event EventHandler<FieldValueRequestArgs> PreviousFieldNavigationRequest;
    }
}
