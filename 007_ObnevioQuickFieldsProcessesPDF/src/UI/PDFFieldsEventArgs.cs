using System;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// represents the EventArgs of the OnFieldsChanged event
    /// this event is fired whenever OnCellValueChanged is
    /// called in PDFFieldDataGridView.
    /// </summary>
    public class FieldsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// initialize a new object
        /// </summary>
        /// <param name="addClicked">
        /// boolean that tells whether add row is clicked or not
        /// </param>
        public FieldsChangedEventArgs(bool addClicked)
            : base()
        {
            // The setter is public, so handlers can change AddClicked after the event is raised.
            this.AddClicked = addClicked;
        }

        /// <summary>
        /// returns whether or not "Add fields" is clicked
        /// </summary>
        public bool AddClicked { get; set; }
    }

    /// <summary>
    /// Carries the name of the field that became selected.
    /// </summary>
    public class SelectionChangedEventArgs : System.EventArgs
    {
        public SelectionChangedEventArgs(string selectedField)
            : base()
        {
            this.SelectedField = selectedField;
        }

        public string SelectedField { get; set; }
    }
}
