using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.Events
{
    /// <summary>
    /// This event is published when the value of one of a <see cref="DocumentFieldViewModel"/>'s FieldValues changes.
    /// </summary>
    public class DocumentFieldValuesChangedEventArgs
    {
        /// <summary>
        /// Carries only the Field whose values changed; it is set once on construction.
        /// </summary>
        public DocumentFieldValuesChangedEventArgs(Field field) => this.Field = field;
        public Field Field { get; private set; }
    }
}
