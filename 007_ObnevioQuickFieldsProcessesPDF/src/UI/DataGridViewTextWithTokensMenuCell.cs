/*
 * Puts a token-aware text box into DataGridView cells. The column insists that its template is the
 * token cell, and the grid hosts the editing control while a cell is edited. The editing control
 * wraps a TokenTextBox and resolves its tokens from the base control's AllTokens. Each text change
 * marks the current cell dirty so the grid commits the edit. Token validation travels from the
 * text box to the editing control's ValidateToken, then to the cell's ValidateToken, so callers
 * subscribe on the cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// A text cell whose value may hold tokens, edited in a text box with a token menu.
    /// </summary>
    public class DataGridViewTextWithTokensMenuCell : DataGridViewControlWithTokensMenuCell
    {
        /// <summary>
        /// Raised when the editing control asks for a token to be checked.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// The column builds its cell template through this constructor.
        /// </summary>
        public DataGridViewTextWithTokensMenuCell() : this(null) { }

        public DataGridViewTextWithTokensMenuCell(List<TokenListMenuItem> existingTokens) : base(existingTokens)
        {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // The grid reuses one editing control across edits, so the handler is removed before
            // it is added. Without the removal, each edit would add another subscription and
            // repeat every event.
            var ctl = DataGridView.EditingControl as DataGridViewTextWithTokensMenuEditingControl;
            if (ctl != null)
            {
                ctl.ValidateToken -= HandleValidateTokens;
                ctl.ValidateToken += HandleValidateTokens;
                ctl.IsMultiLine = IsMultiLine;
                // A null or non-string formatted value shows as empty text.
                ctl.Text = initialFormattedValue as string ?? string.Empty;
            }
        }

        /// <summary>
        /// Raised with the cell as sender, not the editing control.
        /// </summary>
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        private void HandleValidateTokens(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            OnValidateToken(e);
        }
    }

    /// <summary>
    /// A column of text cells with a token menu; its tokens serve cells that have none of their own.
    /// </summary>
    public class DataGridViewTextWithTokensMenuColumn : DataGridViewColumn
    {
        public DataGridViewTextWithTokensMenuColumn() : base(new DataGridViewTextWithTokensMenuCell()) { }

        public List<TokenListMenuItem> ExistingTokens { get; set; }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Null is accepted and clears the template; any other cell type throws.
                if (value != null && !(value is DataGridViewTextWithTokensMenuCell))
                {
                    throw new InvalidCastException("Must be a DataGridViewTextWithTokensMenuCell");
                }

                base.CellTemplate = value;
            }
        }
    }

    /// <summary>
    /// The editing control of a text cell with tokens: a token text box and the token button.
    /// </summary>
    public class DataGridViewTextWithTokensMenuEditingControl : ControlWithTokens, IDataGridViewEditingControl
    {
        /// <summary>
        /// Stays -1 until the grid assigns the row being edited.
        /// </summary>
        private int rowIndex = -1;
        private DataGridView dataGridView;
        private bool valueChanged;
        private TokenTextBox uxTextBox;

        public DataGridViewTextWithTokensMenuEditingControl()
        {
            this.TabStop = false;
            this.BorderStyle = BorderStyle.None;
            ShowTokenList = true;

            uxTextBox = new TokenTextBox();
            uxTextBox.BorderStyle = BorderStyle.None;
            // Typing flows through ValueChanged, which flags the edit to the grid.
            uxTextBox.TextChanged += ValueChanged;
            uxTextBox.ResolveTokens += Textbox_ResolveTokens;
            uxTextBox.SupportsGoToDefinition = false;
            AutoSizeHeight = false;
            InputControl = uxTextBox;
            uxTextBox.ValidateToken += HandleValidateToken;
        }

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public bool IsMultiLine
        {
            get { return uxTextBox.Multiline; }
            set { uxTextBox.Multiline = value; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        public object EditingControlFormattedValue
        {
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            // A non-string value throws InvalidCastException here; null clears the text.
            set { Text = (string)value; }
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursors.IBeam; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public override string Text
        {
            get { return uxTextBox.Text; }
            set { uxTextBox.Text = value; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.Text;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            // Only the alpha channel is dropped. For example, ARGB(128,255,0,0) becomes
            // (255,255,0,0), and the text box gets the same opaque color.
            this.BackColor = dataGridViewCellStyle.BackColor.A < 255 ? Color.FromArgb(255, dataGridViewCellStyle.BackColor) : dataGridViewCellStyle.BackColor;
            uxTextBox.BackColor = this.BackColor;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            // The token button keeps the system button color whatever the cell style is.
            this.TokenButton.BackColor = SystemColors.ButtonFace;
        }

        /// <summary>
        /// True keeps the key in this control; false lets the grid use it for navigation.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                // Left and Right stay in the text box until the caret reaches the edge.
                case Keys.Left:
                    // Example: with the caret at 0 and no selection this returns false, so Left
                    // moves to the previous cell.
                    return uxTextBox.SelectionLength != 0 || uxTextBox.SelectionStart != 0;
                case Keys.Right:
                    return uxTextBox.SelectionLength != 0 || uxTextBox.SelectionStart != this.Text.Length;
                case Keys.Up:
                case Keys.Down:
                case Keys.Return:
                    // In a single-line box, these keys go to the grid so it can change rows or
                    // commit.
                    return IsMultiLine;
                case Keys.Delete:
                case Keys.Home:
                case Keys.End:
                    return true;
            }

            // Other keys stay here unless the grid claims them.
            return !dataGridViewWantsInputKey;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                uxTextBox.SelectAll();
            }
            else
            {
                // Without select-all, the caret goes to the end; for "abc" SelectionStart becomes
                // 3.
                uxTextBox.SelectionStart = uxTextBox.Text.Length;
            }
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            valueChanged = true;
            // Text can change before the grid attaches the control, so the grid is notified only
            // once it is set.
            if (dataGridView != null)
            {
                dataGridView.NotifyCurrentCellDirty(true);
            }
        }

        private void Textbox_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = AllTokens;
        }

        /// <summary>
        /// Re-raised with the editing control as sender; the cell's handler passes it on to the
        /// cell's own event.
        /// </summary>
        private void HandleValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }
    }
}
