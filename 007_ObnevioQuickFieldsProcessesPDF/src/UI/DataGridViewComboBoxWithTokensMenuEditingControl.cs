using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// A combobox with tokens menu editing control for a DataGridView.
    /// </summary>
    public class DataGridViewComboBoxWithTokensMenuEditingControl : ControlWithTokens, IDataGridViewEditingControl
    {
        private int rowIndex = -1;
        private DataGridView dataGridView;
        private bool valueChanged;
        private TokenComboBoxControl uxComboBox;

        /// <summary>
        /// Initializes a DataGridViewComboBoxWithTokensMenuEditingControl
        /// </summary>
        public DataGridViewComboBoxWithTokensMenuEditingControl()
        {
            // The hosting grid handles tab navigation, so the control is not a tab stop.
            this.TabStop = false;
            this.BorderStyle = BorderStyle.None;
            ShowTokenList = true;

            uxComboBox = new TokenComboBoxControl();
            uxComboBox.BorderStyle = BorderStyle.None;

            uxComboBox.TextChanged += ValueChanged;
            uxComboBox.SelectedIndexChanged += ValueChanged;
            uxComboBox.ResolveTokens += Textbox_ResolveTokens;
            // Turned off because a grid cell has nowhere to navigate to.
            uxComboBox.SupportsGoToDefinition = false;
            AutoSizeHeight = false;
            InputControl = uxComboBox;

            // Forwards the inner box's token validation so the cell can pass it on to the grid's
            // consumers.
            uxComboBox.ValidateToken += HandleValidateToken;
        }

        /// <summary>
        /// Handles when the combo box value changes.
        /// </summary>
        protected void ValueChanged(object sender, EventArgs e)
        {
            NotifyDataGridViewOfValueChange();
        }

        private void NotifyDataGridViewOfValueChange()
        {
            valueChanged = true;
            // Marks the cell dirty on every keystroke or selection change, so the grid commits the
            // value on end-edit. This requires EditingControlDataGridView to be set first.
            dataGridView.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Sets/gets the data grid view hosting the control.
        /// </summary>
        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        /// <summary>
        /// Gets/Sets the value of the editing control.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            // Throws if the value is not a string or null. The cell's value type is string.
            set { Text = (string)value; }
        }

        /// <summary>
        /// Gets/Sets the index of the hosting cell
        /// </summary>
        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        /// <summary>
        /// Gets/Sets the value indicating whether the control value has changed.
        /// </summary>
        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        /// <summary>
        /// Gets the cursor to be used when the cell's editing panel is shown
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get { return Cursors.Default; }
        }

        /// <summary>
        /// Do not repositions the editing control when the cell value changes
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        /// <summary>
        /// Gets/Sets the text of the underlying combobox
        /// </summary>
        public override string Text
        {
            get { return uxComboBox.Text; }
            set { uxComboBox.Text = value; }
        }

        /// <summary>
        /// Gets the formatted value of the editing control
        /// </summary>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.Text;
        }

        /// <summary>
        /// Applies the style of the datagridview cell to the underlying combobox
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            // A transparent color cannot be used as a control back color, so its alpha is forced
            // to opaque. The editing panel gets the same color so no seam shows.
            if (dataGridViewCellStyle.BackColor.A < 255)
            {
                Color backColor = Color.FromArgb(255, dataGridViewCellStyle.BackColor);
                this.BackColor = backColor;
                dataGridView.EditingPanel.BackColor = backColor;
            }
            else
            {
                this.BackColor = dataGridViewCellStyle.BackColor;
            }
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.TokenButton.BackColor = SystemColors.ButtonFace;
        }

        /// <summary>
        /// Determines whether the specified key is a regular input key that the editing control should process
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                    // Arrow keys stay with the control until the caret reaches the edge in the
                    // reading direction, then go to the grid to move to the next cell.
                    if (IsEditable)
                    {
                        if ((RightToLeft == RightToLeft.No && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != 0))
                        || (RightToLeft == RightToLeft.Yes && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != this.Text.Length)))
                        {
                            return true;
                        }
                    }
                    else if (uxComboBox.SelectedIndex != 0)
                    {
                        return true;
                    }
                    break;

                case Keys.Right:
                    if (IsEditable)
                    {
                        if ((RightToLeft == RightToLeft.No && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != this.Text.Length))
                        || (RightToLeft == RightToLeft.Yes && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != 0)))
                        {
                            return true;
                        }
                    }
                    else if (uxComboBox.SelectedIndex < uxComboBox.Items.Count - 1)
                    {
                        return true;
                    }
                    break;

                case Keys.Up:
                    // Alt+Up and Alt+Down always toggle the drop-down. Otherwise, when the list is
                    // open, Up and Down move the selection until it reaches an end.
                    if ((ModifierKeys == Keys.Alt)
                        || ((uxComboBox.DroppedDown && uxComboBox.SelectedIndex != 0) || (!uxComboBox.DroppedDown && uxComboBox.SelectionStart != 0))
                        )
                    {
                        return true;
                    }
                    break;

                case Keys.Down:
                    if ((ModifierKeys == Keys.Alt)
                        || ((uxComboBox.DroppedDown && uxComboBox.SelectedIndex < uxComboBox.Items.Count - 1)
                        || (!uxComboBox.DroppedDown && (uxComboBox.SelectionStart + uxComboBox.SelectionLength) < this.Text.Length))
                        )
                    {
                        return true;
                    }
                    break;

                case Keys.Next:
                    if (uxComboBox.SelectedIndex < uxComboBox.Items.Count - 1)
                    {
                        return true;
                    }
                    break;

                case Keys.Prior:
                    if (uxComboBox.SelectedIndex != 0)
                    {
                        return true;
                    }
                    break;

                // Delete, Home and End always edit the text and never move between grid cells.
                case Keys.Delete:
                    return true;

                case Keys.Escape:
                case Keys.Return:
                    // Escape and Return close an open drop-down. When the list is closed, they go
                    // to the grid to cancel or commit.
                    if (uxComboBox.DroppedDown)
                    {
                        return true;
                    }
                    break;

                case Keys.Home:
                case Keys.End:
                    return true;
            }

            // Any other key goes to the control unless the grid claims it.
            return !dataGridViewWantsInputKey;
        }

        /// <summary>
        /// Does nothing because there is no state additional state to setup
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            return;
        }

        /// <summary>
        /// Gets/Sets whether this combobox is editable
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return uxComboBox.DropDownStyle == ComboBoxStyle.DropDown;
            }
            set
            {
                // Text containing tokens forces the editable style, because such text can never
                // match a list item.
                if (value || TokenResolver.ContainsTokens(Text))
                {
                    uxComboBox.DropDownStyle = ComboBoxStyle.DropDown;
                }
                else
                {
                    uxComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                }
            }
        }

        private void Textbox_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            // The inner box resolves tokens against the full token set from the base control.
            e.Tokens = AllTokens;
        }

        private void HandleValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        internal ComboBox.ObjectCollection Items
        {
            get { return uxComboBox.Items; }
        }

        /// <summary>
        /// Raised when one or more tokens gets added/removed/modified and the output definition needs be revalidated.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;
    }
}
