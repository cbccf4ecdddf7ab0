using ViewModels = Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.ViewModels;

namespace Obnevio.QuickFields.DocumentModule.Events
{
    /// <summary>
    /// Subscribers may answer a request by setting ReturnValue and Handled on the shared args
    /// object.
    /// </summary>
    internal class FieldValueRequest : PubSubEvent<FieldValueRequestArgs>
    {
    }

    /// <summary>
    /// This class represents an event triggered from a child widget to the parent <see cref="Obnevio.QuickFields.DocumentModule.Views.FieldValueWidget"/>.
    /// </summary>
    public class FieldValueRequestArgs
    {
        /// <summary>
        /// defaultReturnValue is what the publisher reads back when no subscriber sets ReturnValue.
        /// </summary>
        public FieldValueRequestArgs(string fieldName, ViewModels.FieldValueViewModel fieldValue, FieldValueRequest request, object defaultReturnValue = null)
        {
            this.FieldName = fieldName;   
            this.FieldValue = fieldValue;
            this.Request = request;
            this.ReturnValue = defaultReturnValue;
        }

        public string FieldName { get; private set; }

        public ViewModels.FieldValueViewModel FieldValue { get; private set; }

        /// <summary>
        /// Inside this class FieldValueRequest names the nested enum, not the event class of the
        /// same name.
        /// </summary>
        public FieldValueRequest Request { get; private set; }

        /// <summary>
        /// Settable so handlers can answer queries such as IsFieldTheCurrentField.
        /// </summary>
        public object ReturnValue { get; set; }

        /// <summary>
        /// If the request has been handled, discrete actions do not need to be taken.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Code outside this class must write FieldValueRequestArgs.FieldValueRequest to reach this
        /// enum rather than the event type.
        /// </summary>
        public enum FieldValueRequest
        {
            /// <summary>
            /// Requst to delete the value from its field.
            /// </summary>
            DeleteValue,

            /// <summary>
            /// Request is being sent from the FV widget to the FieldValueContainerViewModel.
            /// </summary>
            NotifyValueEdited,

            /// <summary>
            /// FieldValue ViewModel has gained focus in the UI.
            /// </summary>
            NotifyValueGotFocus,

            /// <summary>
            /// FieldValue ViewModel has lost focus in the UI.
            /// </summary>
            NotifyValueLostFocus,

            /// <summary>
            /// Request is being sent from the FV widget to the FieldValueContainerViewModel, to check if this FV is the current FV to edit.
            /// </summary>
            IsFieldTheCurrentField,

            /// <summary>
            /// Request is being sent from the FV widget to the FieldValueContainerViewModel, to check if the FV is default the FV to edit.
            /// </summary>
            IsFieldTheDefaultField,

            /// <summary>
            /// Request to move focus to the next available FV in the Field.
            /// </summary>
            MoveFocusToNextFieldValue,

            /// <summary>
            /// Request to move focus to the previous available FV in the Field.
            /// </summary>
            MoveFocusToPreviousFieldValue
        }
    }
}
