using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using ViewModels = Obnevio.QuickFields.DocumentModule.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace Obnevio.QuickFields.DocumentModule.Events
{
    /// <summary>
    /// This event is published when the validation state of a <see cref="ViewModels.FieldValueViewModel.Value"/> changes.
    /// </summary>
    public class FieldValueValidationChangedEvent : PubSubEvent<ViewModels.FieldValueViewModel>
    {
    }

    /// <summary>
    /// This event is published when the validation state of a any FieldValue under a <see cref="ViewModels.FieldViewModel"/> changes.
    /// </summary>
    public class DocumentFieldValuesValidationChangedEvent : PubSubEvent<ViewModels.FieldViewModel>
    {
    }
}
