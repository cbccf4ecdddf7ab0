/*
 * Lets the user choose which fields in a list to keep. Each field is shown as a grid row with a
 * checkbox that starts checked. OnLoad moves the FieldProperties out of the ConflictItem list into
 * rows, tags each row with its field, and empties the list. OnResolved refills that same list with
 * only the checked rows' fields, so the list serves as both input and output. Clicks on the
 * checkbox column, double-clicks elsewhere, and the keep-all and remove-all links change the
 * checkboxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.QuickFields.MetadataUpdater.Properties;
using System.Windows.Forms.VisualStyles;

namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    public partial class RemovedFromTemplateConflict : ConflictUIBase
    {
        public RemovedFromTemplateConflict()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            List<FieldProperties> fields = this.ConflictItem as List<FieldProperties>;

            foreach (FieldProperties field in fields)
            {
                var typedisplay = AttributeHelper.GetEnumDisplayName(field.Type);
                var requireddisplay = field.IsRequired ? Resources.True : Resources.False;
                var multipledisplay = field.IsMultiValued ? Resources.True : Resources.False;

                // The leading true fills the checkbox column, so every field starts as kept.
                int index = uxTemplateInfo.Rows.Add(true, field.Name, typedisplay, requireddisplay, multipledisplay);
                uxTemplateInfo.Rows[index].Tag = field;
            }
            // Until OnResolved runs, the list stays empty.
            fields.Clear();

            base.OnLoad(e);
        }

        protected override void OnResolved()
        {
            List<FieldProperties> fields = this.ConflictItem as List<FieldProperties>;

            foreach (DataGridViewRow row in this.uxTemplateInfo.Rows)
            {
                // Every checkbox value is a bool, set by Rows.Add, ToggleCell or the links, so the
                // cast holds.
                if ((bool)((DataGridViewCheckBoxCell)row.Cells[0]).Value)
                {
                    fields.Add((FieldProperties)row.Tag);
                }
            }

            base.OnResolved();
        }

        private void HandleDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only columns other than the checkbox react to double-click, since single clicks
            // already toggle the checkbox column. A RowIndex of -1 is the header row.
            if (e.ColumnIndex != 0 && e.RowIndex >= 0)
            {
                ToggleCell(e.RowIndex);
            }
        }

        private void HandleCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                ToggleCell(e.RowIndex);
            }
        }

        private void ToggleCell(int rowIndex)
        {
            // The grid is read-only, so checkbox values change only through this method and the
            // two link handlers.
            DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)this.uxTemplateInfo.Rows[rowIndex].Cells[0];
            bool value = (bool)cell.Value;
            cell.Value = !value;
        }

        private void HandleKeepAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            foreach (DataGridViewRow row in this.uxTemplateInfo.Rows)
            {
                ((DataGridViewCheckBoxCell)row.Cells[0]).Value = true;
            }
        }

        private void HandleRemoveAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            foreach (DataGridViewRow row in this.uxTemplateInfo.Rows)
            {
                ((DataGridViewCheckBoxCell)row.Cells[0]).Value = false;
            }
        }
    }
}
