/*
 * Builds field value view models directly on the validation service and event aggregator of a
 * DocumentsClient, then edits their values and checks the errors and validation-changed events. It
 * drives the static FocusCoordinator, so that test undoes every registration in a finally block
 * and later tests start clean. The add/remove-fields dialog is loaded from a TestRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Tests.Repository;
using Obnevio.QuickFields.ViewModels;
using Xunit;

namespace Obnevio.QuickFields.Tests.Documents
{
    /// <summary>
    /// Field values are checked as they are edited (required, type, constraint) through the
    /// document validation service, and the add/remove-fields dialog offers the repository's fields
    /// through 012's fields service. (The field view models that hold the values take WPF mouse
    /// events, so they do not load here.)
    /// </summary>
    public class FieldsTests
    {
        [Fact]
        public void FieldValueIsValidatedAsItIsEdited()
        {
            using (var client = new DocumentsClient())
            {
                var changed = new List<FieldValueViewModel>();
                // The true argument keeps the subscription strongly referenced, so it is not
                // collected before the assertions.
                client.Events.GetEvent<FieldValueValidationChangedEvent>().Subscribe(changed.Add, true);
                var number = new FieldDefinition { Name = "Invoice Number", Type = FieldType.String, IsRequired = true, Regex = "^[0-9]+$", RegexError = "Digits only." };
                // Validation runs during construction, so an empty required value is already in
                // error.
                var value = new FieldValueViewModel(null, client.Validation, client.Events, number, null);

                IValidationError required = Assert.Single(value.ValidationErrors.Cast<IValidationError>());
                Assert.Equal("A value is required.", required.ErrorContent);
                // The error source is "Document.Field." followed by the field name.
                Assert.Equal("Document.Field.Invoice Number", required.Source);
                Assert.True(value.HasErrors);
                // Construction publishes the validation change once.
                Assert.Same(value, Assert.Single(changed));

                // "12a" passes the required check but fails the pattern, so only RegexError's text
                // remains.
                value.Value = "12a";
                Assert.Equal("Digits only.", Assert.Single(value.ValidationErrors.Cast<IValidationError>()).ErrorContent);
                value.Value = "1207";
                Assert.Empty(value.ValidationErrors.Cast<IValidationError>());
                Assert.False(value.HasErrors);
                // One event each for construction, "12a" and "1207", all of which changed the
                // validation state.
                Assert.Equal(3, changed.Count);

                // A Number field holding "ten" gets a type error, with no regex involved.
                var amount = new FieldValueViewModel(null, client.Validation, client.Events, new FieldDefinition { Name = "Amount", Type = FieldType.Number }, "ten");
                Assert.Equal("The value is not a number.", Assert.Single(amount.ValidationErrors.Cast<IValidationError>()).ErrorContent);
            }
        }

        // Focus: a navigation to a field value waits for the keys its views report (and asks for the
        // missing ones), then, of the editors registered for its ID (as the fields view registers
        // them), goes to the one whose value's command takes it.
        [Fact]
        public void NavigationWaitsForItsKeysAndFocusesTheValueThatTakesIt()
        {
            using (var client = new DocumentsClient())
            {
                var amount = new FieldDefinition { Name = "Amount", Type = FieldType.Number, IsMultiValued = true };
                // Indices 1, 0 and 2, so only the second view model matches the "[0]" ID.
                var values = new[] { 1, 0, 2 }.Select(i => new FieldValueViewModel(null, client.Validation, client.Events, amount, null, index: i)).ToList();
                const string id = "Document.Field.Amount[0]";
                // Each target returns true only if its value's command accepted the ID and ran.
                List<Func<bool>> targets = values.Select(value => (Func<bool>)(() =>
                {
                    if (!value.PutFocusInFieldValueCommand.CanExecute(id))
                    {
                        return false;
                    }
                    value.PutFocusInFieldValueCommand.Execute(id);
                    return true;
                })).ToList();
                var requested = new List<string>();
                Action<string> request = requested.Add;
                // FocusCoordinator is static, so the handler and targets are removed in the
                // finally block.
                FocusCoordinator.KeyRequested += request;
                targets.ForEach(target => FocusCoordinator.RegisterTarget(id, target));
                try
                {
                    // The key is not ready, so it is requested through KeyRequested and the
                    // navigation waits.
                    FocusCoordinator.NavigateTo(id, new[] { "FieldsLoaded_7" });
                    Assert.Equal(new[] { "FieldsLoaded_7" }, requested);
                    Assert.Equal(id, FocusCoordinator.PendingNavigation);

                    // Marking the key ready runs the waiting navigation. Only the index-0 value
                    // takes it, giving false, true, false.
                    FocusCoordinator.SetReady("FieldsLoaded_7", true);
                    Assert.Null(FocusCoordinator.PendingNavigation);
                    Assert.Equal(new[] { false, true, false }, values.Select(v => v.PutFocusInFieldValue));
                }
                finally
                {
                    FocusCoordinator.KeyRequested -= request;
                    targets.ForEach(target => FocusCoordinator.UnregisterTarget(id, target));
                    // The key is reset so later tests see it as not ready.
                    FocusCoordinator.SetReady("FieldsLoaded_7", false);
                }
            }
        }

        [Fact]
        public async Task ChooseFieldsOffersTheRepositoryFieldsAndKeepsTemplateFields()
        {
            var repo = new TestRepository();
            // "Notes" is passed as a field name and "Receipt" as a template.
            var choose = new ChooseFieldsViewModel(new FieldsService(repo.Manager), repo.ConnectionID, new[] { "Notes" }, new[] { "Receipt" }, isChoosingDocumentFields: true);
            await choose.FieldsLoaded.Task;
            // The list is filled when the load's completion is handed to the UI thread.
            DocumentsClient.WaitFor(() => choose.Fields.Count == 8, "the repository's eight fields");
            Assert.Contains("Vendor", choose.Fields.Select(f => f.Name));
            // Ordered because the list's own order is not part of the check.
            Assert.Equal(new[] { "City", "Invoice Number", "Notes", "Region" }, choose.IncludedFields.Select(f => f.Name).OrderBy(n => n));

            ChooseFieldsViewModel.FieldChoice city = choose.Fields.Single(f => f.Name == "City");
            // City is kept after this, so it cannot be excluded.
            city.IsIncluded = false;
            // Notes was passed in directly, and it can be removed.
            choose.Fields.Single(f => f.Name == "Notes").IsIncluded = false;
            choose.Fields.Single(f => f.Name == "Vendor").IsIncluded = true;
            Assert.True(city.IsIncluded);
            Assert.Equal(new[] { "City", "Invoice Number", "Region", "Vendor" }, choose.IncludedFields.Select(f => f.Name).OrderBy(n => n));
        }
    }
}
