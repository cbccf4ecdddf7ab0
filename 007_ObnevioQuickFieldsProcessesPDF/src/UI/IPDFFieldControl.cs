using System;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// A common interface for all the controls.
    /// </summary>
    public interface IPDFFieldControl
    {
        /// <summary>
        /// An event to report the selected field changed.
        /// </summary>
        /// <remarks>This event is used by the masterdetail from pdffieldcontrol to interface with the proxy.</remarks>
        event EventHandler<SelectionChangedEventArgs> FieldsSelectionChanged;

        /// <summary>
        /// An event to report the fields changed.
        /// </summary>
        event EventHandler<FieldsChangedEventArgs> FieldsStatusChanged;

        /// <summary>
        /// Gets the selected fields through C1 control.
        /// </summary>
        /// <remarks>If null is returned, you should call UpdateControlBasedOnFieldsSelection to assign the selectd fields to the control delibertly.</remarks>
        ReadOnlyCollection<string> SelectedFields { get; }

        /// <summary>
        /// Sets/Gets whether the control is ReadOnly.
        /// </summary>
        bool ReadOnly { get; set;}

        /// <summary>
        /// Gets whether the control supports auto resize of the column width.
        /// </summary>
        bool AutoResizeColumnWidth { get;}

        /// <summary>
        /// The control should update the default data fields
        /// </summary>
        /// <param name="pdfFields">The collection of PDF Fields</param>
        void Initialize(PDFFieldProxyCollection pdfFields);
        
        /// <summary>
        /// The control should update the selected field collections based on the inputs.
        /// </summary>
        /// <remarks>
        /// The implementation should ignore the current setting. If you do not want to 
        /// ignore, you should call SelectedFields to check. If null is returned, you
        /// can call this method.
        /// 
        /// </remarks>
        /// <param name="fieldsSelection">Boolean indicates wheather or not the field is selected</param>
        /// <param name="lastSelected">The last selected field(single selection)</param>
        void UpdateControlBasedOnFieldsSelection(Obnevio.Collections.ReadOnlyDictionary<string, bool> fieldsSelection, string lastSelected);

        /// <summary>
        /// The control should update its visible field collection based on the inputs.
        /// </summary>
        /// <param name="adding">The mode</param>
        void UpdateVisibleFields(bool adding);

        /// <summary>
        /// The control should try to put the first selected field on edit mode
        /// if the field type allows to do so.
        /// </summary>
        void BeginEditFieldOnControl();

        /// <summary>
        /// Get the desirable height for this tab page control.
        /// </summary>
        int GetDesiredHeight();

        /// <summary>
        /// Get and set the default with for the first column.
        /// </summary>
        void AdjustColumnWidth();
    }
}
