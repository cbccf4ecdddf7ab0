using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// Editing control hosting a checked list box that can switch to a token text box; one instance
    /// is reused by the grid for every cell of this type.
    /// </summary>
    public class DataGridViewCheckedListWithTokensMenuEditingControl : ControlWithTokens, IDataGridViewEditingControl
    {
        /// <summary>The data grid view that hosts the control.</summary>
        private DataGridView dataGridView;

        /// <summary>Whether the value has changed.</summary>
        private bool valueChanged = false;

        /// <summary>The row in the data grid view that hosts the control.</summary>
        private int rowIndex = -1;

        /// <summary>The check list box control.</summary>
        private TokenCheckedListBoxControl uxCheckListBox;

        /// <summary>Occurs when a token in the text box needs to be validated.</summary>
        public event System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Not read or written by the code in this class.
        /// </summary>
        private Collection<string> checkedItems = new Collection<string>();

        /// <summary>
        /// Initializes a new instance of the DataGridViewCheckedListWithTokensMenuEditingControl class.
        /// </summary>
        public DataGridViewCheckedListWithTokensMenuEditingControl()
        {
            TabStop = false;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            ShowTokenList = true;

            uxCheckListBox = new TokenCheckedListBoxControl();
            uxCheckListBox.SetBorderStyle(BorderStyle.None);
            // Any change in the list box marks the grid cell dirty so the edit is committed.
            uxCheckListBox.ValueChanged += ValueChanged;
            uxCheckListBox.ResolveTokens += Textbox_ResolveTokens;
            uxCheckListBox.SupportsGoToDefinition = false;
            AutoSizeHeight = false;

            // The list box becomes the input part of the base token control, which provides the
            // token button and menu.
            InputControl = uxCheckListBox;
            uxCheckListBox.ValidateToken += new EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(HandleValidateToken);
        }

        /// <summary>
        /// Method responding to the parent DataGridView CheckedListBoxControl ValueChanged event. Records the fact that the value has changed, and marks the parent DataGridView cell as dirty.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event args.</param>
        protected void ValueChanged(object sender, ChangedEventArgs<List<string>> e)
        {
            // Notifies the grid only on the first change; the grid resets
            // EditingControlValueChanged between edits.
            if (!valueChanged)
            {
                valueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>Gets or sets the data grid view that hosts the control.</summary>
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return dataGridView;
            }

            set
            {
                dataGridView = value;
            }
        }

        /// <summary>Gets or sets the value of the check list box.</summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return uxCheckListBox.Value;
            }

            set
            {
                // Throws InvalidCastException for anything other than a List<string>; the cell
                // only passes lists.
                uxCheckListBox.Value = (List<string>)value;
            }
        }

        /// <summary>Gets the formatted check list box value.</summary>
        /// <param name="context">The data grid view context in which the value is to be used.</param>
        /// <returns>Returns the check list box value.</returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>Gets or sets the row in the DataGridView that hosts the control.</summary>
        public int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }

            set
            {
                rowIndex = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether the value of the editing control has changed.</summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return valueChanged;
            }

            set
            {
                valueChanged = value;
            }
        }

        /// <summary>Gets the cursor used when the mouse pointer is over the EditingPanel but not over the editing control.</summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return Cursors.Default;
            }
        }

        /// <summary>Gets a value indicating whether the cell contents need to be repositioned whenever the value changes.</summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        /// <summary>Applies the cell style to the check list box editing control.</summary>
        /// <param name="dataGridViewCellStyle">The DataGridViewCellStyle that needs to be applied.</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Applies the DataGridViewCellStyle.Font to the check list box.
            Font = dataGridViewCellStyle.Font;

            // Determines the back color style to apply.
            Color backColor;
            Color foreColor;
            // Uses whole-row selection state rather than the cell's own, so a selected row colours
            // the editor even when this cell is not selected.
            if (EditingControlDataGridView.Rows[EditingControlRowIndex].Selected)
            {
                backColor = dataGridViewCellStyle.SelectionBackColor;
                foreColor = dataGridViewCellStyle.SelectionForeColor;
            }
            else
            {
                backColor = dataGridViewCellStyle.BackColor;
                foreColor = dataGridViewCellStyle.ForeColor;
            }

            // Applies the DataGridViewCellStyle.BackColor to the check list box only if it doesn't have a transparent ARGB value. This check avoids NotSupportedException exceptions which are thrown when the BackColor property is set to a color with a transparent ARGB value.
            if (dataGridViewCellStyle.BackColor.A < 255)
            {
                // Colours with alpha below 255 are made opaque because Windows Forms controls
                // reject transparent back colours.
                backColor = Color.FromArgb(255, backColor);
            }

            uxCheckListBox.BackColor = backColor;
            EditingControlDataGridView.EditingPanel.BackColor = backColor;

            // Applies the DataGridViewCellStyle.ForeColor to the check list box.
            uxCheckListBox.ForeColor = foreColor;

            //Changes the button color so it blends in with the control
            TokenButton.BackColor = System.Drawing.SystemColors.ButtonFace;
        }

        /// <summary>Determines whether the specified key is a regular input key that the check list box editing control should process or a special key that the DataGridView should process.</summary>
        /// <param name="keyData">A Keys that represents the key that was pressed.</param>
        /// <param name="dataGridViewWantsInputKey">true when the DataGridView wants to process the Keys in keyData; otherwise, false.</param>
        /// <returns>Returns true to indicate that the key is an input key and should be processed by the editing control; otherwise, returns false.</returns>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // In text mode, arrow keys stay in the text box while the caret can still move that
            // way; at the edge they go back to the grid. Left and Right swap meaning under
            // right-to-left layout.
            if (uxCheckListBox.ShowingTokenTextbox)
            {
                // Let the TokenTextMenuControl handle the keys that only it knows about.
                switch (key & Keys.KeyCode)
                {
                    case Keys.Left:
                        if ((RightToLeft == RightToLeft.No && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart > 0)) || (RightToLeft == RightToLeft.Yes && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart < uxCheckListBox.Text.Length)))
                        {
                            return true;
                        }
                        break;
                    case Keys.Right:
                        if ((RightToLeft == RightToLeft.No && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart < uxCheckListBox.Text.Length)) || (uxCheckListBox.RightToLeft == RightToLeft.Yes && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart > 0)))
                        {
                            return true;
                        }
                        break;
                    case Keys.Home:
                    case Keys.End:
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Return:
                        return true;
                    default:
                        break;
                }
            }
            else
            {
                // In list mode, Up/PageUp and Down/PageDown stay in the list only while a row
                // above or below exists, so at the ends they move to another grid row.
                switch (key & Keys.KeyCode)
                {
                    case Keys.Prior:
                    case Keys.Up:
                        if (uxCheckListBox.SelectedIndex > 0)
                            return true;
                        break;
                    case Keys.Next:
                    case Keys.Down:
                        if (uxCheckListBox.SelectedIndex >= 0 &&
                        uxCheckListBox.SelectedIndex < uxCheckListBox.Items.Count - 1)
                            return true;
                        break;
                }
            }

            // Keys not claimed above go to the editor only when the grid does not want them.
            return !dataGridViewWantsInputKey;
        }

        /// <summary>Prepares the current cell for editing.</summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Text mode selects all the token text so typing replaces it; list mode selects the
            // first option, if any.
            if (uxCheckListBox.ShowingTokenTextbox)
            {
                uxCheckListBox.SelectAll();
            }
            else
            {
                if (uxCheckListBox.Items.Count > 0)
                {
                    uxCheckListBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>Occurs when the text box needs a list of the possible tokens that could be resolved.</summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void Textbox_ResolveTokens(object sender, Obnevio.UI.TokenTextBox.ResolveTokensEventArgs e)
        {
            // Supplies the full token set from the base control so the text box can offer and
            // resolve them.
            e.Tokens = AllTokens;
        }

        /// <summary>
        /// Sends an event when a token needs to be validated
        /// </summary>
        private void HandleValidateToken(object sender, Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        public CheckedListBox.ObjectCollection Items
        {
            get
            {
                return uxCheckListBox.Items;
            }
        }
    }
}
