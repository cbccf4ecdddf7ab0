/*
 * A grid cell whose value is a list of strings, shown as a checked list of the cell's Items or,
 * when the value is one string outside Items, as token text. SetValue picks the mode and records
 * it in displayingToken. In list mode it also builds a hidden CheckedListBox, which Paint renders
 * to a bitmap. PositionEditingControl and Paint read the same flag and hand token mode to the base
 * cell. InitializeEditingControl copies Items and the value into the editing control and
 * subscribes to its ValidateToken event, which the cell raises again to its own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Obnevio.UI;
using TokenListMenuItem = Obnevio.UI.ControlWithTokens.TokenListMenuItem;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public class DataGridViewCheckedListWithTokensMenuCell : DataGridViewControlWithTokensMenuCell
    {
        public class StringCollection : System.Collections.Specialized.StringCollection
        {
            DataGridViewCheckedListWithTokensMenuCell owner;

            public StringCollection(DataGridViewCheckedListWithTokensMenuCell owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// The grid creates the editor from EditType, and both value types are List&lt;string&gt;,
        /// so no conversion happens between stored and formatted values.
        /// </summary>
        private static Type defaultEditType = typeof(DataGridViewCheckedListWithTokensMenuEditingControl);
        private static Type defaultFormattedValueType = typeof(List<string>);
        private static Type defaultValueType = typeof(List<string>);

        /// <summary>
        /// Raised again from the editing control's event through HandleValidateTokens, with the
        /// cell as sender.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        private StringCollection items;
        /// <summary>
        /// Rebuilt by each SetValue in list mode and never shown; Paint only draws it into a
        /// bitmap, and only in list mode.
        /// </summary>
        private CheckedListBox displayControl;
        /// <summary>
        /// Set in SetValue; PositionEditingControl and Paint branch on it.
        /// </summary>
        private bool displayingToken;

        public DataGridViewCheckedListWithTokensMenuCell() : this(null) { }

        public DataGridViewCheckedListWithTokensMenuCell(List<TokenListMenuItem> existingTokens) : base(existingTokens)
        {
            IsMultiLine = true;
        }

        public override Type EditType
        {
            get
            {
                return defaultEditType;
            }
        }

        public override Type FormattedValueType
        {
            get
            {
                return defaultFormattedValueType;
            }
        }

        public override Type ValueType
        {
            get
            {
                return defaultValueType;
            }
        }

        /// <summary>
        /// Created lazily on first read.
        /// </summary>
        [Browsable(false)]
        public StringCollection Items
        {
            get
            {
                if (items == null)
                {
                    items = new StringCollection(this);
                }
                return items;
            }
        }

        /// <summary>
        /// Expects value to be a List&lt;string&gt;; anything else is treated as an empty list.
        /// </summary>
        protected override bool SetValue(int rowIndex, object value)
        {
            List<string> stringValue = value as List<string> ?? new List<string>();
            // Token mode needs exactly one non-empty string that is not among Items. With Items
            // {"A","B"}: ["A"] gives list mode with A checked; ["X"] gives token mode; ["A","X"]
            // gives list mode with only A checked; an empty list gives list mode with nothing
            // checked.
            displayingToken = stringValue.Count == 1 && !string.IsNullOrEmpty(stringValue[0]) && !Items.Contains(stringValue[0]);
            if (!displayingToken)
            {
                displayControl = new CheckedListBox();
                displayControl.BorderStyle = BorderStyle.None;
                // Entries are added in Items order, so index i in displayControl is the entry just
                // added and SetItemChecked(i) ticks the right box.
                for (int i = 0; i < Items.Count; i++)
                {
                    displayControl.Items.Add(items[i]);
                    if (stringValue.Contains(items[i]))
                    {
                        displayControl.SetItemChecked(i, true);
                    }
                }
            }

            // In token mode the text must contain a token that TokenResolver recognises, or the
            // cell shows the invalid-value error. List mode always clears the error. ErrorText is
            // set before the value is stored.
            if (displayingToken && !TokenResolver.ContainsTokens(stringValue[0]))
            {
                this.ErrorText = Resources.InvalidCellValue;
            }
            else
            {
                this.ErrorText = string.Empty;
            }

            // The base stores the original value argument, not the empty list used above in place
            // of a non-list value.
            return base.SetValue(rowIndex, value);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The base call comes first so that the grid's EditingControl is in place before it is
            // cast and filled.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            var ctl = DataGridView.EditingControl as DataGridViewCheckedListWithTokensMenuEditingControl;
            ctl.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(HandleValidateTokens);
            if (ctl != null)
            {
                // The editing panel's background follows the row's selection so no gap shows
                // around the editor.
                if ((GetInheritedState(rowIndex) & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    DataGridView.EditingPanel.BackColor = dataGridViewCellStyle.SelectionBackColor;
                }

                // The editor's choices are replaced each time editing starts, so they always match
                // this cell's Items in order.
                ctl.Items.Clear();
                foreach (string s in Items)
                {
                    ctl.Items.Add(s);
                }

                // Only a List<string> is passed on, because the editing control's setter casts its
                // value to that type.
                if (initialFormattedValue is List<string>)
                {
                    ctl.EditingControlFormattedValue = initialFormattedValue;
                }
            }
        }

        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // Token mode keeps the base layout. List mode places the panel and then insets the
            // control through GetAdjustedEditingControlBounds.
            if (displayingToken)
            {
                base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
                return;
            }

            Rectangle editingPanelBounds = PositionEditingPanel(cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            Rectangle editingControlBounds = GetAdjustedEditingControlBounds(editingPanelBounds, cellStyle);

            DataGridView.EditingControl.Location = new Point(editingControlBounds.X, editingControlBounds.Y);
            DataGridView.EditingControl.Size = new Size(editingControlBounds.Width, editingControlBounds.Height);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // A zero-sized cell draws nothing; this also stops a zero-sized bitmap from being
            // created below.
            if (cellBounds.Height == 0 || cellBounds.Width == 0)
            {
                return;
            }

            if (displayingToken)
            {
                // Token mode draws the first string as plain text through the base cell. An empty
                // or non-list formatted value draws empty text.
                var displayText = formattedValue as List<string>;
                if (displayText != null && displayText.Count > 0)
                {
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, displayText[0], displayText[0], errorText, cellStyle, advancedBorderStyle, paintParts);
                }
                else
                {
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, string.Empty, string.Empty, errorText, cellStyle, advancedBorderStyle, paintParts);
                }

                return;
            }

            // The same colour fills the background, is the focus rectangle's background and is
            // passed to the token button.
            using (SolidBrush cellBackground =
            new SolidBrush(Selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
            {
                // Paint the cell background.
                if ((paintParts & DataGridViewPaintParts.Background) != 0)
                {
                    graphics.FillRectangle(cellBackground, cellBounds);
                }

                // Paint the cell borders.
                if ((paintParts & DataGridViewPaintParts.Border) != 0)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }

                // Paint the focus rectangle.
                if (DataGridView.CurrentCell == this && (paintParts & DataGridViewPaintParts.Focus) != 0 && DataGridView.Focused && !MouseDown)
                {
                    // One pixel narrower and shorter so the rectangle stays inside the cell.
                    // Right-to-left layout moves it one pixel right.
                    Rectangle borderRect =
                        new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width - 1, cellBounds.Height - 1);
                    if (DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        borderRect.X = cellBounds.X + 1;
                    }

                    ControlPaint.DrawFocusRectangle(graphics, borderRect, Color.Empty, cellBackground.Color);
                }

                // Paint the contents
                if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                {
                    if (displayControl != null)
                    {
                        // Insets of 2 px on each side, plus 20 px kept free for the token button.
                        // For a 200×40 cell at (10,10), the content area is at (12,12) and is
                        // 174×36. Right-to-left layout only moves X to cellBounds.X + 3.
                        Rectangle contentBounds = new Rectangle(
                            cellBounds.X + 2,
                            cellBounds.Y + 2,
                            cellBounds.Width - 4 - 20,
                            cellBounds.Height - 4
                        );

                        if (DataGridView.RightToLeft == RightToLeft.Yes)
                        {
                            contentBounds.X = cellBounds.X + 3;
                        }

                        // The hidden list is sized to the content area so DrawToBitmap renders it
                        // at the size it is painted.
                        displayControl.Height = contentBounds.Height;
                        displayControl.Width = contentBounds.Width;
                        if (Selected)
                        {
                            displayControl.BackColor = cellStyle.SelectionBackColor;
                            displayControl.ForeColor = cellStyle.SelectionForeColor;
                        }
                        else
                        {
                            displayControl.BackColor = cellStyle.BackColor;
                            displayControl.ForeColor = cellStyle.ForeColor;
                        }

                        // NOTE: Unfortunately there appears to be no way to have the checked boxes with a three-dimensional look
                        // https://social.msdn.microsoft.com/Forums/en-US/3ddab16b-12c7-4de3-9841-7a42387773a7/how-to-get-3d-check-box-in-cell?forum=winforms
                        if (contentBounds.Width > 0 && contentBounds.Height > 0)
                        using (var bm = new Bitmap(contentBounds.Width, contentBounds.Height))
                        using (var ia = new ImageAttributes())
                        {
                        // Reached only when both sides are positive. A cell 24 px wide or narrower
                        // gives a width of 0 or less and skips the bitmap, since a Bitmap needs
                        // positive dimensions.
                        displayControl.DrawToBitmap(bm, new Rectangle(0, 0, bm.Width, bm.Height));
                        // Read-only cells remap pixels that are exactly the unselected ForeColor
                        // to GrayText. A selected cell draws with SelectionForeColor, which this
                        // map does not touch.
                        if (ReadOnly)
                        {
                            var cm = new ColorMap()
                            {
                                OldColor = cellStyle.ForeColor,
                                NewColor = SystemColors.GrayText
                            };
                            ia.SetRemapTable(new ColorMap[] { cm });
                        }

                        // When the cell is not read-only the attributes are empty and the bitmap
                        // is copied unchanged.
                        graphics.DrawImage(bm, contentBounds, 0, 0, contentBounds.Width, contentBounds.Height, GraphicsUnit.Pixel, ia);
                        }
                    }

                    // The token button is drawn in list mode even when no hidden list has been
                    // built. Read-only takes priority over selection.
                    Color tokenButtonColor;
                    if (ReadOnly)
                    {
                        tokenButtonColor = Color.Gray;
                    }
                    else if (Selected)
                    {
                        tokenButtonColor = cellStyle.SelectionForeColor;
                    }
                    else
                    {
                        tokenButtonColor = cellStyle.ForeColor;
                    }

                    DrawTokenButton(cellBounds, graphics, cellBackground, tokenButtonColor);
                }

                // Paint the error icon
                if (DataGridView.ShowCellErrors && (paintParts & DataGridViewPaintParts.ErrorIcon) != 0)
                {
                    // The cell bounds serve as both the cell and content bounds for placing the
                    // error icon.
                    PaintErrorIcon(graphics, cellBounds, cellBounds, errorText);
                }
            }
        }

        /// <summary>
        /// Insets the control 2 px left and top and trims the width by 2, never below 0; the height
        /// is kept. When the font's preferred height is smaller, Y moves for middle and bottom
        /// alignment. Example: height 40 and font height 13 give a preferred height of 16, so
        /// middle alignment adds 12 and bottom adds 24. Top alignment and others leave Y as is.
        /// </summary>
        private Rectangle GetAdjustedEditingControlBounds(Rectangle editingControlBounds, DataGridViewCellStyle cellStyle)
        {
            // Adjust the vertical location of the ddl in case the row is shrunk.
            editingControlBounds.X += 2;
            editingControlBounds.Y += 2;
            editingControlBounds.Width = Math.Max(0, editingControlBounds.Width - 2);

            int preferredHeight = cellStyle.Font.Height + 3;
            if (preferredHeight < editingControlBounds.Height)
            {
                switch (cellStyle.Alignment)
                {
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.MiddleRight:
                        editingControlBounds.Y += (editingControlBounds.Height - preferredHeight) / 2;
                        break;
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight:
                        editingControlBounds.Y += editingControlBounds.Height - preferredHeight;
                        break;
                }
            }

            return editingControlBounds;
        }

        /// <summary>
        /// Raises ValidateToken only when it has subscribers.
        /// </summary>
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        /// <summary>
        /// Hooked to the editing control in InitializeEditingControl; the editor's sender is
        /// dropped and the cell raises the event instead.
        /// </summary>
        void HandleValidateTokens(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            OnValidateToken(e);
        }
    }
}
