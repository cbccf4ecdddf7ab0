/*
 * Provides an abstract DataGridView text cell that paints its text beside a small arrow token
 * button and edits through DataGridViewTextWithTokensMenuEditingControl. InitializeEditingControl
 * gives the editor tokens from the cell's own list, or else from its
 * DataGridViewTextWithTokensMenuColumn, as read-only views. The mouse handlers track hover and
 * press over the button area and repaint, and a click that began on the button starts editing and
 * clicks the editor's token button. Paint draws the text itself with TextRenderer, using Flags for
 * single- or multi-line layout. DrawTokenButton is protected so derived cells can reuse the button
 * drawing.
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
    /// A text with tokens menu DataGridViewCell.
    /// </summary>
    public abstract class DataGridViewControlWithTokensMenuCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// A single font shared by all instances, created lazily by ButtonFont.
        /// </summary>
        private static Font font;
        /// <summary>
        /// Set while the pointer is over the button area; DrawTokenButton turns it into the Hot or
        /// Pressed state.
        /// </summary>
        private bool hot;
        private bool mouseDown;
        /// <summary>
        /// Last mouse-down position in cell coordinates, read by OnClick to decide whether the
        /// press started on the button.
        /// </summary>
        private Point mouseDownLoc = Point.Empty;
        /// <summary>
        /// Recorded by each Paint that reaches the error icon step and returned by
        /// GetErrorIconBounds.
        /// </summary>
        private Rectangle errorBounds = Rectangle.Empty;
        /// <summary>
        /// When set, this list takes precedence over the column's ExistingTokens.
        /// </summary>
        private List<TokenListMenuItem> existingTokens;
        private object tokenFilterState;
        private Func<Token, object, bool> tokenFilter;

        /// <summary>
        /// Initializes a DataGridViewControlWithTokensMenuCell.
        /// </summary>
        public DataGridViewControlWithTokensMenuCell() : this(null)
        { }

        /// <summary>
        /// Initializes a DataGridViewControlWithTokensMenuCell.
        /// </summary>
        public DataGridViewControlWithTokensMenuCell(List<TokenListMenuItem> existingTokens)
        {
            // A null list means the editor gets its tokens from the column instead.
            this.existingTokens = existingTokens;
        }

        /// <summary>
        /// Gets the type of the cell's editing control.
        /// </summary>
        public override Type EditType => typeof(DataGridViewTextWithTokensMenuEditingControl);

        /// <summary>
        /// Gets the type of the cell's Value.
        /// </summary>
        public override Type ValueType => typeof(String);

        /// <summary>
        /// Gets the type of the cell's default new row Value.
        /// </summary>
        public override object DefaultNewRowValue => string.Empty;

        // Custom properties

        /// <summary>
        /// Gets/Sets whether the control should be painted with ReadOnly style or not.
        ///     If set to false, then this property fallbacks to underlying grid's ReadOnly property.
        /// </summary>
        public override bool ReadOnly
        {
            get { return base.ReadOnly; }
            set
            {
                // Invalidating makes the change show at once, as gray text and a disabled button.
                // It is skipped while the cell is not yet in a grid.
                base.ReadOnly = value;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateCell(this);
                }
            }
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

        /// <summary>
        /// Gets/Sets whether the control supports multi-line text.
        /// </summary>
        public bool IsMultiLine { get; set; }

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
                // The cell is repainted only when hover actually changes, not on every mouse move.
                if (this.hot != value)
                {
                    this.hot = value;
                    DataGridView.InvalidateCell(this);
                }
            }
        }

        /// <summary>
        /// Protected so derived cells can read or set the press state. The setter repaints on
        /// change, and a press hides the focus rectangle.
        /// </summary>
        protected bool MouseDown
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
                // The hit area is cell-relative and based on column width. Example: a width of 100
                // gives X 79..98 in left-to-right layout, or X 1..20 in right-to-left. Only the
                // top 20 px respond.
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
                // Single-line text is vertically centered and kept to one line. Multi-line text is
                // drawn from the top and honors the line breaks in it. Ellipsis marks overflow,
                // and '&' is shown literally.
                TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                flags |= IsMultiLine ? 0 : TextFormatFlags.VerticalCenter;
                if (DataGridView.RightToLeft == RightToLeft.Yes)
                {
                    flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                }
                if (!IsMultiLine)
                {
                    flags |= TextFormatFlags.SingleLine;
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
        /// Initializes the cell for editing.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // The editing control is used as the base ControlWithTokens, because only its Tokens
            // are set here.
            ControlWithTokens editor = DataGridView.EditingControl as ControlWithTokens;
            if (this.existingTokens != null)
            {
                editor.Tokens = this.existingTokens.AsReadOnly();
                // Returning here means column tokens are ignored whenever the cell has its own
                // list.
                return;
            }

            // The current cell's column is this cell's column while it is being edited. Only a
            // DataGridViewTextWithTokensMenuColumn supplies tokens; any other column leaves the
            // editor's Tokens unchanged.
            var column = this.DataGridView.Columns[this.DataGridView.CurrentCell.ColumnIndex] as DataGridViewTextWithTokensMenuColumn;
            if (column != null && column.ExistingTokens != null)
            {
                editor.Tokens = column.ExistingTokens.AsReadOnly();
            }
        }

        /// <summary>
        /// Perform cleanup of the editing control.
        /// </summary>
        public override void DetachEditingControl()
        {
            base.DetachEditingControl();
        }

        #region MouseEvents

        /// <summary>
        /// Handles mouse down.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.mouseDownLoc = e.Location;
            // Only a left press inside this same cell sets MouseDown; the location is still
            // recorded for any button.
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
        /// Handles mouse click.
        /// </summary>
        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            base.OnClick(e);
            if (e.ColumnIndex == ColumnIndex && e.RowIndex == RowIndex)
            {
                // A press off the button calls BeginEdit(true) to select all text. A press on the
                // button begins editing without selecting and opens the token menu. The menu opens
                // only if the editor is a DataGridViewTextWithTokensMenuEditingControl.
                bool edit = !ButtonBounds.Contains(mouseDownLoc);
                DataGridView.BeginEdit(edit);
                if (!edit)
                {
                    var editingControl = DataGridView.EditingControl as DataGridViewTextWithTokensMenuEditingControl;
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
            // Hover follows the cell-relative mouse position against ButtonBounds.
            Hot = ButtonBounds.Contains(e.Location);
        }

        /// <summary>
        /// Handles mouse leave, sets hot to false.
        /// </summary>
        protected override void OnMouseLeave(int rowIndex)
        {
            base.OnMouseLeave(rowIndex);
            // Leaving the cell clears hover, which repaints the button as Normal.
            Hot = false;
        }

        #endregion MouseEvents

        #region Paint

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

            // One brush fills the cell background and the button backdrop and gives the color used
            // by the focus rectangle.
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

                if (DataGridView.CurrentCell == this && (paintParts & DataGridViewPaintParts.Focus) != 0 && DataGridView.Focused && !MouseDown)
                {
                    // The focus rectangle is one pixel narrower and shorter so it stays inside the
                    // cell, and it shifts one pixel right in right-to-left layout.
                    Rectangle focusBounds = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width - 1, cellBounds.Height - 1);
                    if (DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        focusBounds.X = cellBounds.X + 1;
                    }
                    ControlPaint.DrawFocusRectangle(graphics, focusBounds, Color.Empty, cellBackground.Color);
                }

                // A cell style Format of "Invisible" skips the text, button and error icon,
                // leaving only the background, border and focus. In that case errorBounds keeps
                // whatever the previous Paint stored.
                if ((string)cellStyle.Format != "Invisible")
                {
                    // The text area keeps 3 px padding on each side and 20 px for the button.
                    // Example: a cell at X=0 and 100 wide gives text from X=3 with width 74. In
                    // right-to-left layout the text starts at X+23.
                    Rectangle textBounds = new Rectangle(cellBounds.X + 3, cellBounds.Y, cellBounds.Width - 6 - 20, cellBounds.Height);

                    if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                    {
                        if (DataGridView.RightToLeft == RightToLeft.Yes)
                        {
                            textBounds.X = cellBounds.X + 20 + 3;
                        }

                        Color textColor;

                        // Read-only takes priority and draws gray text, then the selection color,
                        // then the normal fore color. The same color is passed on for the
                        // read-only button arrow.
                        if (ReadOnly)
                        {
                            textColor = Color.Gray;
                        }
                        else if (Selected)
                        {
                            textColor = cellStyle.SelectionForeColor;
                        }
                        else
                        {
                            textColor = cellStyle.ForeColor;
                        }

                        // The text is drawn directly rather than by the base cell, so
                        // formattedValue must be a string or null.
                        TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, textBounds, textColor, Flags);

                        // Draw token button
                        DrawTokenButton(cellBounds, graphics, cellBackground, textColor);
                    }

                    if (DataGridView.ShowCellErrors && (paintParts & DataGridViewPaintParts.ErrorIcon) != 0)
                    {
                        // The icon is drawn within the text area. errorBounds keeps that size with
                        // origin (0,0) for GetErrorIconBounds.
                        errorBounds = new Rectangle(0, 0, textBounds.Width, textBounds.Height);
                        PaintErrorIcon(graphics, textBounds, textBounds, errorText);
                    }
                    else
                    {
                        errorBounds = Rectangle.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the bounds of the error icon if possible.
        /// </summary>
        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            // Returns what the last Paint recorded, or Empty when errors were not shown.
            return errorBounds;
        }

        /// <summary>
        /// Draws the token button on the cell.
        /// </summary>
        protected void DrawTokenButton(Rectangle cellBounds, Graphics graphics, Brush brush, Color textColor)
        {
            // The button is a 20x20 square whose right edge sits one pixel inside the cell.
            // Example: a cell Right of 100 gives X 79..98. In right-to-left layout it starts at
            // Left + 1.
            Rectangle buttonBounds = new Rectangle(cellBounds.Right - 20 - 1, cellBounds.Top, 20, 20);

            if (DataGridView.RightToLeft == RightToLeft.Yes)
            {
                buttonBounds.X = cellBounds.Left + 1;
            }

            // The button area is filled with the cell brush so the button is drawn on a clean
            // background.
            graphics.FillRectangle(brush, buttonBounds);

            // The state is Disabled when read-only. Otherwise it is Pressed while hovered and
            // held, Hot while only hovered, and Normal the rest of the time.
            PushButtonState state = PushButtonState.Normal;
            if (ReadOnly)
            {
                state = PushButtonState.Disabled;
            }
            else if (Hot)
            {
                state = MouseDown ? PushButtonState.Pressed : PushButtonState.Hot;
            }

            // When read-only, the button face is drawn without text and the arrow is drawn over it
            // in textColor, which Paint sets to gray for read-only cells.
            if (ReadOnly)
            {
                ButtonRenderer.DrawButton(graphics, buttonBounds, state);
                TextRenderer.DrawText(graphics, ButtonText, ButtonFont, buttonBounds, textColor);
            }
            else
            {
                ButtonRenderer.DrawButton(graphics, buttonBounds, ButtonText, ButtonFont, false, state);
            }
        }

        #endregion Paint
    }
}
