/*
 * Shows PDF fields in a three-column grid of token name, value editor and remove link, and keeps
 * each row in step with its field proxy. AddRow gives a field a unique token name, builds a value
 * cell suited to the field type and tags the row with the field's Name.
 * DataGridViewCellValueChangedCore later uses that tag to find the proxy and write the edited
 * token name and value back. While the user types in the name column, the dirty-state handler
 * commits each change and re-marks empty or duplicate names on every row.
 */
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public partial class PDFFieldReaderDataGridView : PDFFieldDataGridViewBase
    {
        /// <summary>
        /// The integer and string indexers must match the column order and Name values set in the
        /// designer: token name first, remove link third.
        /// </summary>
        private const int TokenNameColumnIntIndexer = 0;
        private const int RemoveColumnIndexer = 2;
        private const string TokenNameColumnIndexer = "uxTokenName";
        private const string ValueColumnIndexer = "uxValue";

        protected override DataGridView DataGridView
        {
            get
            {
                return uxFields;
            }
        }

        protected override int ToggleColumnIndex
        {
            get
            {
                return RemoveColumnIndexer;
            }
        }

        protected override int NameColumnIndex
        {
            get
            {
                return TokenNameColumnIntIndexer;
            }
        }

        protected override string ValueFieldIndexer
        {
            get
            {
                return ValueColumnIndexer;
            }
        }

        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                // The inner grid keeps its own ReadOnly flag, so both are set to keep them in
                // step.
                uxFields.ReadOnly = value;
            }
        }

        protected override bool ForAddingFields
        {
            get
            {
                return false;
            }
        }

        protected PDFFieldReaderDataGridView()
        { }

        #region Constructors

        public PDFFieldReaderDataGridView(List<TokenListMenuItem> existingTokens)
            : base(existingTokens)
        {
            InitializeComponent();
        }

        #endregion

        protected override int AddRow(PDFFieldProxy pdfField)
        {
            // Renames on a case-insensitive clash with another selected field, counting from 2: if
            // "Total" and "Total(2)" are taken, the loop tries "Total(2)", then settles on
            // "Total(3)". Suffixes are always built from the original prefix, never stacked.
            int tokenNumber = 2;//start from name(2)
            string tokenNamePrefix = pdfField.TokenName;
            while (PDFFields.Find(x => x != pdfField && x.Selected && string.Compare(x.TokenName, pdfField.TokenName, true) == 0) != null)
            {
                pdfField.TokenName = string.Format("{0}({1})", tokenNamePrefix, tokenNumber);
                tokenNumber++;
            }
            int rowIndex = uxFields.Rows.Add(new object[] { pdfField.TokenName, null, Resources.RemovePdfField });
            uxFields[TokenNameColumnIndexer, rowIndex].ToolTipText = pdfField.Caption;
            uxFields[ValueColumnIndexer, rowIndex] = CreateDataGridViewCellForField(pdfField);
            // Mono's cell setter inserts the cell instead of replacing it; drop the one pushed aside.
            if (uxFields.Rows[rowIndex].Cells.Count > uxFields.Columns.Count)
                uxFields.Rows[rowIndex].Cells.RemoveAt(uxFields.Columns[ValueColumnIndexer].Index + 1);

            if (pdfField is PDFListBoxFieldProxy && (pdfField as PDFListBoxFieldProxy).MultiSelect)
            {
                int count = (pdfField as PDFListBoxFieldProxy).FieldOptionValues.Count;
                // Height grows with the option count but is capped at four times the default: 2
                // options double it, 7 options quadruple it.
                uxFields.Rows[rowIndex].Height *= (count < 4) ? count : 4;
            }
            else if (pdfField is PDFCheckBoxFieldProxy)
            {
                ((DataGridViewCheckBoxCell)uxFields[ValueColumnIndexer, rowIndex]).ThreeState = true;
                // A checkbox value cell is made three-state, centered and read-only, starts at
                // value 2 and gets its own tooltip, which the generic type tooltip below then
                // leaves in place.
                uxFields[ValueColumnIndexer, rowIndex].Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                uxFields[ValueColumnIndexer, rowIndex].Value = 2;
                uxFields[ValueColumnIndexer, rowIndex].ReadOnly = true;
                uxFields[ValueColumnIndexer, rowIndex].ToolTipText = Resources.PDFReadFieldActivity_CheckboxValueTooltip;
            }
            else if (pdfField is PDFTextBoxFieldProxy && (pdfField as PDFTextBoxFieldProxy).IsMultiline)
            {
                // Multiline text rows start at twice the default height and the user may resize
                // them, but not below that default.
                uxFields.Rows[rowIndex].Resizable = DataGridViewTriState.True;
                uxFields.Rows[rowIndex].MinimumHeight = uxFields.Rows[rowIndex].Height; //set original height as minimum height
                uxFields.Rows[rowIndex].Height *= 2;
            }
            // The row Tag holds the field Name, the key DataGridViewCellValueChangedCore matches
            // on; the name cell's Tag below holds the proxy itself.
            uxFields.Rows[rowIndex].Tag = pdfField.Name;
            if (string.IsNullOrEmpty(uxFields[ValueColumnIndexer, rowIndex].ToolTipText))
            {
                uxFields[ValueColumnIndexer, rowIndex].ToolTipText = AttributeHelper.GetEnumDisplayName(pdfField.Type);
            }
            // Signature fields show a value cell that cannot be edited.
            if (pdfField.Type == PDFFieldType.Signature)
            {
                uxFields[ValueColumnIndexer, rowIndex].ReadOnly = true;
            }
            uxFields[NameColumnIndex, rowIndex].Tag = pdfField;

            return rowIndex;
        }

        #region Overrides of PDFFieldDataGridViewBase
        protected override void AttachEvents()
        {
            base.AttachEvents();
            // DetachEvents removes exactly the handler added here, so the two must stay paired.
            DataGridView.CurrentCellDirtyStateChanged += DataGridView_CurrentCellDirtyStateChanged;
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();
            DataGridView.CurrentCellDirtyStateChanged -= DataGridView_CurrentCellDirtyStateChanged;
        }

        void DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridViewCell uxCellCurrent = DataGridView.CurrentCell;
            if (DataGridView.IsCurrentCellDirty && 
                string.Equals(uxFields.Columns[uxCellCurrent.ColumnIndex].Name, TokenNameColumnIndexer))
            {
                // Committing on each dirty change makes the typed name the cell's value at once,
                // so the duplicate check below sees it and not the old text.
                DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                List<string> tokenNames = new List<string>();
                // Rows are checked top to bottom, so the first row holding a name stays valid and
                // each later case-insensitive duplicate gets the error; an empty name is flagged
                // and not recorded.
                foreach (DataGridViewRow row in uxFields.Rows)
                {
                    string tokenName = row.Cells[uxCellCurrent.ColumnIndex].FormattedValue as string;
                    if (string.IsNullOrEmpty(tokenName))
                    {
                        row.Cells[uxCellCurrent.ColumnIndex].ErrorText = Resources.NameIsNull;
                    }
                    else if (tokenNames.Exists(x => string.Compare(x, tokenName, true) == 0))
                    {
                        row.Cells[uxCellCurrent.ColumnIndex].ErrorText = string.Format(Resources.TokenNameExisted, tokenName);
                    }
                    else
                    {
                        row.Cells[uxCellCurrent.ColumnIndex].ErrorText = string.Empty;
                        tokenNames.Add(tokenName);
                    }
                }
            }
            
        }

        protected override void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = uxFields.Rows[e.RowIndex];
            // Linear search by Name against the row tag; the first match is updated and the loop
            // stops, and a row whose tag matches no field changes nothing.
            foreach (PDFFieldProxy field in PDFFields)
            {
                if (field.Name.Equals(row.Tag))
                {
                    if (row.Cells[TokenNameColumnIndexer] != null)
                    {
                        field.TokenName = (string)row.Cells[TokenNameColumnIndexer].Value;
                    }
                    if (row.Cells[ValueColumnIndexer] != null)
                    {
                        // The raw cell value is handed to PDFUtility.SetFieldValue as it is.
                        PDFUtility.SetFieldValue(field, row.Cells[ValueColumnIndexer].Value);
                    }
                    break;
                }
            }
        }
        #endregion 
        #region Overrides of ListControl
        protected override void UpdateLayout()
        {
            //Nothing to do here
        }
        #endregion Overrides of ListControl
    }
}
