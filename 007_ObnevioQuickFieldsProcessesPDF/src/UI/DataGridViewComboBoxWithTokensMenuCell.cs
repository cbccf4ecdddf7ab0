/*
 * Provides a DataGridView combo box cell that paints its text next to a small arrow button and
 * hosts a DataGridViewComboBoxWithTokensMenuEditingControl while it is edited. SetValue keeps any
 * value that is not among Items as one extra item, so the combo can still show it. It also sets
 * ErrorText when free editing is off and that value holds no tokens. The mouse handlers track
 * hover and press over the button area and repaint the cell. A click that began on the button
 * starts editing and clicks the editor's token button. InitializeEditingControl copies tokens,
 * items and editability into the editor and forwards its ValidateToken events through this cell
 * until DetachEditingControl unhooks them.
 */
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// A DataGridView combobox with tokens menu cell.
    /// </summary>
    public class DataGridViewComboBoxWithTokensMenuCell : DataGridViewComboBoxCell
    {
        /// <summary>
        /// Initializes a DataGridViewComboBoxWithTokensMenuCell.
        /// </summary>
        public DataGridViewComboBoxWithTokensMenuCell(bool allowEditing, List<TokenListMenuItem> existingTokens)
        {
            // AllowEditing decides two things: whether the editor accepts free text, and whether
            // SetValue flags a value that is outside the list and holds no tokens.
            AllowEditing = allowEditing;
            // The list is held by reference, and each edit hands the editor a fresh read-only view
            // of it, so later changes to the list show on the next edit.
            this.existingTokens = existingTokens;
        }

        /// <summary>
        /// Holds the one value that SetValue added to Items because it was not already there, or
        /// null when the current value is a regular item.
        /// </summary>
        private string tempValue;

        #region Menu Button Related Fields and Properties

        /// <summary>
        /// A single font shared by all instances, created lazily by ButtonFont.
        /// </summary>
        private static Font font;
        private static Type defaultEditType = typeof(DataGridViewComboBoxWithTokensMenuEditingControl);
        private static Type defaultFormattedValueType = typeof(string);
        private static Type defaultValueType = typeof(string);
        /// <summary>
        /// Set while the pointer is over the button area; Paint uses it to pick the Hot or Pressed
        /// button state.
        /// </summary>
        private bool hot;
        /// <summary>
        /// Set while the left button is pressed in this cell; it hides the focus rectangle and
        /// shows the button as pressed.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Last mouse-down position in cell coordinates; OnClick tests it against ButtonBounds to
        /// tell a button click from a text click.
        /// </summary>
        private Point mouseDownLoc = Point.Empty;
        /// <summary>
        /// Recorded by each Paint and returned by GetErrorIconBounds.
        /// </summary>
        private Rectangle errorBounds = Rectangle.Empty;
        private object tokenFilterState;
        private Func<Token, object, bool> tokenFilter;

        /// <summary>
        /// Gets the type of the cell's editing control.
        /// </summary>
        public override Type EditType => defaultEditType;

        /// <summary>
        /// Gets the type of the cell's formatted value.
        /// </summary>
        public override Type FormattedValueType => defaultFormattedValueType;

        /// <summary>
        /// Gets the type of the cell's value.
        /// </summary>
        public override Type ValueType => defaultValueType;

        /// <summary>
        /// Gets and sets whether to Allow user inputted values that are not tokens.
        /// </summary>
        public bool AllowEditing { get; set; }

        /// <summary>
        /// Initializes the cell for editing.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The base call runs first so the grid's editing control is attached before its items,
            // tokens and text are replaced below.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewComboBoxWithTokensMenuEditingControl editor = DataGridView.EditingControl as DataGridViewComboBoxWithTokensMenuEditingControl;
            // This handler is added on every edit start, and DetachEditingControl removes it
            // again.
            editor.ValidateToken += HandleValidateTokens;
            if (existingTokens != null)
            {
                editor.Tokens = existingTokens.AsReadOnly();
            }
            // The editor's combo is refilled from this cell's Items, which include any tempValue,
            // so the current value can be shown even if it is not a regular choice.
            editor.Items.Clear();
            foreach (string item in Items)
            {
                editor.Items.Add(item);
            }
            if (editor != null)
            {
                // The editor is editable when free input is allowed or the value lies outside the
                // list; the editor's setter also switches to editable when its text contains
                // tokens.
                editor.IsEditable = AllowEditing || tempValue != null;
            }
            // The cell's raw Value is set as the editor text; the editor casts it to string.
            editor.EditingControlFormattedValue = this.Value;
        }

        /// <summary>
        /// Perform cleanup of the editing control.
        /// </summary>
        public override void DetachEditingControl()
        {
            DataGridViewComboBoxWithTokensMenuEditingControl editor = DataGridView.EditingControl as DataGridViewComboBoxWithTokensMenuEditingControl;
            if (editor != null)
            {
                // This unhooks the handler added in InitializeEditingControl before the base
                // detaches the control.
                editor.ValidateToken -= HandleValidateTokens;
            }
            base.DetachEditingControl();
        }

        /// <summary>
        /// Sets the cell to the specified value.
        /// </summary>
        protected override bool SetValue(int rowIndex, object value)
        {
            // Any value that is not a string, including null, is stored as an empty string.
            var newValue = value as string;
            if (newValue == null)
            {
                newValue = string.Empty;
            }

            // Example: with Items {"A","B"}, SetValue("X") adds "X" and sets tempValue to "X". A
            // later SetValue("A") removes "X", and because "A" is already listed, tempValue
            // becomes null. Setting the same out-of-list value again changes nothing here.
            if (newValue != tempValue)
            {
                // remove old tempValue
                if (tempValue != null)
                {
                    Items.Remove(tempValue);
                }

                // add new value if it is new
                if (base.Items.Contains(newValue))
                {
                    tempValue = null;
                }
                else
                {
                    tempValue = newValue;
                    Items.Add(newValue);
                }
            }

            // Example: with AllowEditing false, "X" gets the invalid-value error, while an
            // out-of-list value that TokenResolver finds tokens in, or any listed value, clears
            // it.
            if (!AllowEditing && tempValue != null && !TokenResolver.ContainsTokens(tempValue))
            {
                ErrorText = Resources.InvalidCellValue;
            }
            else
            {
                ErrorText = string.Empty;
            }

            // The normalized string is what the base stores.
            return base.SetValue(rowIndex, newValue);
        }

        /// <summary>
        /// Paints the cell.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // A zero-sized cell has nothing to draw.
            if (cellBounds.Height == 0 || cellBounds.Width == 0)
            {
                return;
            }

            // One brush fills the cell background, backs the button and gives the background color
            // for the focus rectangle.
            using (SolidBrush cellBackground = new SolidBrush(Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
            {
                if ((paintParts & DataGridViewPaintParts.Background) != 0)
                {
                    graphics.FillRectangle(cellBackground, cellBounds);
                }

                if ((paintParts & DataGridViewPaintParts.Border) != 0)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }

                // Focus
                if (DataGridView.CurrentCell == this && (paintParts & DataGridViewPaintParts.Focus) != 0 && DataGridView.Focused && !MouseDown)
                {
                    // The focus rectangle is one pixel narrower and shorter so it stays inside the
                    // cell. In right-to-left layout it shifts one pixel right. It is drawn only
                    // for the current cell of a focused grid and not during a press.
                    Rectangle focusBounds = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width - 1, cellBounds.Height - 1);
                    if (DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        focusBounds.X = cellBounds.X + 1;
                    }
                    ControlPaint.DrawFocusRectangle(graphics, focusBounds, Color.Empty, cellBackground.Color);
                }

                // The text area keeps 3 px padding on each side and 20 px for the button. Example:
                // a cell at X=0 and 100 wide gives text from X=3 with width 74. In right-to-left
                // layout the text starts after the button, at X+23.
                Rectangle textBounds = new Rectangle(cellBounds.X + 3, cellBounds.Y, cellBounds.Width - 6 - 20, cellBounds.Height);

                // paint everything else if it's not the error icon
                if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                {
                    if (DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        textBounds.X = cellBounds.X + 20 + 3;
                    }

                    // draw text
                    base.Paint(graphics, clipBounds, textBounds, rowIndex, cellState, value, formattedValue, string.Empty, cellStyle, advancedBorderStyle, paintParts);

                    // draw context button
                    Rectangle buttonBounds = new Rectangle(cellBounds.Right - 20, cellBounds.Top, 20, 20);
                    // The button is a 20x20 square at the top right, or at left + 1 in
                    // right-to-left layout.
                    if (DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        buttonBounds.X = cellBounds.Left + 1;
                    }

                    // This clears the area behind the button before the button is drawn.
                    graphics.FillRectangle(cellBackground, buttonBounds);

                    // The state is Disabled when read-only. Otherwise it is Pressed while hovered
                    // and held, Hot while only hovered, and Normal the rest of the time.
                    PushButtonState state = PushButtonState.Normal;
                    if (ReadOnly)
                    {
                        state = PushButtonState.Disabled;
                    }
                    else if (Hot)
                    {
                        state = MouseDown ? PushButtonState.Pressed : PushButtonState.Hot;
                    }

                    // When read-only, the button face is drawn without text and the arrow is drawn
                    // on top of it in gray.
                    if (!ReadOnly)
                    {
                        ButtonRenderer.DrawButton(graphics, buttonBounds, ButtonText, ButtonFont, false, state);
                    }
                    else
                    {
                        ButtonRenderer.DrawButton(graphics, buttonBounds, state);
                        TextRenderer.DrawText(graphics, ButtonText, ButtonFont, buttonBounds, Color.Gray);
                    }
                }

                // if the cell contains an error, draw an error icon
                if (DataGridView.ShowCellErrors && (paintParts & DataGridViewPaintParts.ErrorIcon) != 0)
                {
                    // The error icon area is narrowed by another 20 px. errorBounds keeps its size
                    // with origin (0,0), and GetErrorIconBounds reports that.
                    textBounds.Width -= 20;
                    errorBounds = new Rectangle(0, 0, textBounds.Width, textBounds.Height);
                    PaintErrorIcon(graphics, textBounds, textBounds, errorText);
                }
                else
                {
                    errorBounds = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the bounds of the error icon if possible.
        /// </summary>
        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            // Returns what the last Paint recorded, or Empty if errors were not painted.
            return errorBounds;
        }

        /// <summary>
        /// Gets/Sets the filter function to determine what tokens are visible in the Token List Menu.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Token, object, bool> TokenFilter
        {
            get { return tokenFilter; }
            set { tokenFilter = value; }
        }

        /// <summary>
        /// Gets/Sets the state object that should be passed in <see cref="TokenFilter"/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TokenFilterUserState
        {
            get { return tokenFilterState; }
            set { tokenFilterState = value; }
        }

        private static Font ButtonFont
        {
            get
            {
                if (font == null)
                {
                    // Created on first use and then reused for every cell.
                    font = new Font(@"Microsoft Sans Serif", 6.25f);
                }
                return font;
            }
        }

        private bool Hot
        {
            get { return this.hot; }
            set
            {
                // The cell is invalidated only on an actual change, so repeated mouse moves inside
                // the button do not repaint each time.
                if (this.hot != value)
                {
                    this.hot = value;
                    DataGridView.InvalidateCell(this);
                }
            }
        }

        private bool MouseDown
        {
            get { return this.mouseDown; }
            set
            {
                if (this.mouseDown != value)
                {
                    this.mouseDown = value;
                    DataGridView.InvalidateCell(this);
                }
            }
        }

        private Rectangle ButtonBounds
        {
            get
            {
                // The hit area is in cell-relative coordinates and is based on column width.
                // Example: a width of 100 gives X 79..98 in left-to-right layout, or X 1..20 in
                // right-to-left. Only the top 20 px respond.
                int width = DataGridView.Columns[ColumnIndex].Width;

                if (DataGridView.RightToLeft == RightToLeft.No)
                {
                    return new Rectangle(width - 20 - 1, 0, 20, 20);
                }
                else
                {
                    return new Rectangle(1, 0, 20, 20);
                }
            }
        }

        private TextFormatFlags Flags
        {
            get
            {
                TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

                if (DataGridView.RightToLeft == RightToLeft.Yes)
                {
                    flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                }

                return flags;
            }
        }

        private string ButtonText
        {
            get
            {
                // The arrow points toward the button's side: ">" normally and "<" in right-to-left
                // layout.
                if (DataGridView.RightToLeft != RightToLeft.Yes)
                {
                    return ">";
                }
                else
                {
                    return "<";
                }
            }
        }

        /// <summary>
        /// Handles mouse down.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The location is stored for any mouse button, but only a left press in this same cell
            // sets MouseDown.
            this.mouseDownLoc = e.Location;
            if (e.Button == MouseButtons.Left && e.ColumnIndex == ColumnIndex && e.RowIndex == RowIndex)
            {
                MouseDown = true;
            }
        }

        /// <summary>
        /// Handles mouse up.
        /// </summary>
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.ColumnIndex == ColumnIndex && e.RowIndex == RowIndex)
            {
                // The press is cleared on release of any button over this cell.
                MouseDown = false;
            }
        }

        /// <summary>
        /// Raises the ValidateToken event.
        /// </summary>
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // This is raised when the editor's ValidateToken fires, through HandleValidateTokens.
            if (this.ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        /// <summary>
        /// Raised when one or more tokens gets added/removed/modified and the output definition needs be revalidated.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Handles mouse click
        /// </summary>
        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            base.OnClick(e);
            if (e.ColumnIndex == ColumnIndex && e.RowIndex == RowIndex)
            {
                // The decision uses where the press started. A press off the button calls
                // BeginEdit(true), which selects all text. A press on the button begins editing
                // without selecting and then clicks the editor's token button.
                bool edit = !ButtonBounds.Contains(mouseDownLoc);
                DataGridView.BeginEdit(edit);
                if (!edit)
                {
                    var editingControl = DataGridView.EditingControl as DataGridViewComboBoxWithTokensMenuEditingControl;
                    if (editingControl != null)
                    {
                        editingControl.TokenButton.PerformClick();
                    }
                }
            }
        }

        /// <summary>
        /// Handles mouse move.
        /// </summary>
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The hover test uses the cell-relative mouse location against ButtonBounds.
            Hot = ButtonBounds.Contains(e.Location);
        }

        /// <summary>
        /// Handles mouse leave, sets hot to false.
        /// </summary>
        protected override void OnMouseLeave(int rowIndex)
        {
            base.OnMouseLeave(rowIndex);
            // Leaving the cell clears the hover state, which repaints the button as Normal.
            Hot = false;
        }

        #endregion Menu Button Related Fields and Properties

        private void HandleValidateTokens(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // The editor's event is re-raised with this cell as the sender.
            OnValidateToken(e);
        }

        /// <summary>
        /// May be null, in which case the editor's Tokens are left unchanged.
        /// </summary>
        private List<TokenListMenuItem> existingTokens;
    }
}
