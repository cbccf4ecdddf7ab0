/*
 * Provides a conflict panel where the user picks a replacement template from a drop-down. The
 * combo box is filled on demand: first an entry wrapping a new TemplateProperties, then one entry
 * per template returned by the database service taken from Provider. Choosing an entry enables
 * resolve and lists that template's fields in the grid. On resolve, the chosen template's COM
 * object moves into ConflictItem and is cleared from its combo entry. On disposal,
 * DisposeTemplates releases only the templates that combo entries still hold.
 */
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.UI;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using FieldType = Obnevio.ComponentModel.FieldType;

namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "These are windows form controls.")]
    public class TemplateNotFoundConflict : UI.ConflictUIBase
    {
        /// <summary>
        /// Designer container; it is disposed only on the managed path of Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label label3;
        private DataGridView uxTemplateInfo;
        /// <summary>
        /// HandleSelectedIndexChanged fills these four columns in order: field name, display type,
        /// required flag and multi-valued flag.
        /// </summary>
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private ComboBoxEx uxTemplateCombo;

        public TemplateNotFoundConflict()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets the resolve as the selected template.
        /// </summary>
        protected override void OnResolved()
        {
            // The pattern match fails for the TemplateProperties entry or for no selection, so
            // ConflictItem is left unchanged in those cases.
            if (uxTemplateCombo.SelectedItem is Display<LFSO110Lib.ILFTemplate> tp)
            {
                ConflictItem = tp.Value;
                // Clearing Value hands the COM reference over to ConflictItem, so DisposeTemplates
                // skips it and does not release an object that is still in use.
                tp.Value = null;
            }

            base.OnResolved();
        }
        /// <summary>
        /// Sets focus to the combo box on load.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Resolve stays disabled until HandleSelectedIndexChanged sees a selection.
            ResolveEnabled = false;

            uxTemplateCombo.Select();

            base.OnLoad(e);
        }
        /// <summary>
        /// Releases any LFSO template COM objects.
        /// </summary>
        protected void DisposeTemplates()
        {
            // Only template entries whose Value is non-null are released; the TemplateProperties
            // entry and a resolved template, whose Value was cleared, are skipped.
            for (int i = 0; i < uxTemplateCombo.Items.Count; i++)
            {
                if (uxTemplateCombo.Items[i] is Display<LFSO110Lib.ILFTemplate> tp && tp.Value != null)
                {
                    if (Marshal.IsComObject(tp.Value)) Marshal.ReleaseComObject(tp.Value);
                }
            }
        }

        /// <summary>
        /// Handles the enter key.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // When the combo box has focus and resolve is enabled, Enter moves focus to the
            // resolve button and the key is consumed; any other key gets default handling.
            if (keyData == Keys.Enter && uxTemplateCombo.ContainsFocus && ResolveEnabled)
            {
                FocusResolveButton();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Delay loads the templates into the combo box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDelayLoad(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            // Added first, so this TemplateProperties entry always sits at index 0, ahead of the
            // database templates.
            e.Add(new Display<BatchProcessor.ComponentModel.TemplateProperties>(new BatchProcessor.ComponentModel.TemplateProperties()));

            LFSO110Lib.ILFDatabase db = (LFSO110Lib.ILFDatabase)Provider.GetService(typeof(LFSO110Lib.ILFDatabase));

            // If no database service is available, the list holds only the TemplateProperties
            // entry.
            if (db != null)
            {
                LFSO110Lib.ILFCollection templates = db.GetAllTemplates();
                // The template collection is indexed from 1 through Count inclusive; with three
                // templates, i takes the values 1, 2 and 3.
                for (int i = 1; i <= templates.Count; i++)
                {
                    LFSO110Lib.ILFTemplate template = (LFSO110Lib.ILFTemplate)templates[i];
                    Display<LFSO110Lib.ILFTemplate> item = new Display<LFSO110Lib.ILFTemplate>(template, template.Name);
                    e.Add(item);
                }
                // Only the collection object is released here; each template stays referenced by
                // its combo entry until it is resolved or disposed.
                if (Marshal.IsComObject(templates)) Marshal.ReleaseComObject(templates);
            }
        }
        /// <summary>
        /// Shows the selected template's fields.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            // The grid is cleared on every change, so it shows only the current template's fields
            // and stays empty for the TemplateProperties entry.
            uxTemplateInfo.Rows.Clear();
            // Any non-null selection enables resolve, including the TemplateProperties entry.
            ResolveEnabled = uxTemplateCombo.SelectedItem != null;

            if (uxTemplateCombo.SelectedItem is Display<LFSO110Lib.ILFTemplate> tp)
            {
                for (int i = 1; i <= tp.Value.Count; i++)
                {
                    LFSO110Lib.ILFTemplateField field = (LFSO110Lib.ILFTemplateField)tp.Value[i];
                    // The LFSO type is mapped to FieldType by ConvertFieldType, then turned into
                    // display text by FieldTypeEnum.
                    string fieldType = (new Obnevio.ComponentModel.FieldTypeEnum()).GetDisplayValue(ConvertFieldType(field.Type));

                    uxTemplateInfo.Rows.Add(new object[] { field.Name, fieldType, field.Required ? Properties.Resources.True : Properties.Resources.False, field.MultiValued ? Properties.Resources.True : Properties.Resources.False });
                    // Each field is released right after its row is added, because the grid keeps
                    // only the copied name and text values.
                    if (Marshal.IsComObject(field)) Marshal.ReleaseComObject(field);
                }
            }
        }
        /// <summary>
        /// Converts the LFSO field type to the Batch field type enum.
        /// </summary>
        /// <param name="field_Type"></param>
        /// <returns></returns>
        private FieldType ConvertFieldType(LFSO110Lib.Field_Type field_Type)
        {
            // VALUETYPE_NUMBER maps to Integer while VALUETYPE_LONGINTEGER maps to LongInteger;
            // VALUETYPE_NONE and any unlisted value yield None.
            switch (field_Type)
            {
                case LFSO110Lib.Field_Type.VALUETYPE_BOOLEAN:
                    return FieldType.YesNo;
                case LFSO110Lib.Field_Type.VALUETYPE_DATE:
                    return FieldType.Date;
                case LFSO110Lib.Field_Type.VALUETYPE_DATETIME:
                    return FieldType.DateTime;
                case LFSO110Lib.Field_Type.VALUETYPE_NUMBER:
                    return FieldType.Integer;
                case LFSO110Lib.Field_Type.VALUETYPE_STRING_LONG:
                    return FieldType.LongAlpha;
                case LFSO110Lib.Field_Type.VALUETYPE_LONGINTEGER:
                    return FieldType.LongInteger;
                case LFSO110Lib.Field_Type.VALUETYPE_STRING_SHORT:
                    return FieldType.ShortAlpha;
                case LFSO110Lib.Field_Type.VALUETYPE_TIME:
                    return FieldType.Time;
                case LFSO110Lib.Field_Type.VALUETYPE_NONE:
                default:
                    return FieldType.None;
            }
        }
        /// <summary>
        /// Releases all resources used by this <see cref="TemplateNotFoundConflict"/> instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // DisposeTemplates runs on both the disposing and the finalizing path, and it runs
            // before base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            DisposeTemplates();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateNotFoundConflict));
            this.label3 = new System.Windows.Forms.Label();
            this.uxTemplateCombo = new ComboBoxEx();
            this.uxTemplateInfo = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxTemplateInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxTemplateCombo
            // 
            this.uxTemplateCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTemplateCombo.FormattingEnabled = true;
            resources.ApplyResources(this.uxTemplateCombo, "uxTemplateCombo");
            this.uxTemplateCombo.IsDataLoaded = false;
            this.uxTemplateCombo.Name = "uxTemplateCombo";
            this.uxTemplateCombo.ShouldDelayLoad = true;
            this.uxTemplateCombo.ShowMessageBoxOnDelayLoadError = true;
            this.uxTemplateCombo.UserDelayLoadData = null;
            this.uxTemplateCombo.SelectedIndexChanged += new System.EventHandler(this.HandleSelectedIndexChanged);
            this.uxTemplateCombo.DelayLoadData += new System.EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoad);
            // 
            // uxTemplateInfo
            // 
            this.uxTemplateInfo.AllowUserToAddRows = false;
            this.uxTemplateInfo.AllowUserToDeleteRows = false;
            this.uxTemplateInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxTemplateInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            resources.ApplyResources(this.uxTemplateInfo, "uxTemplateInfo");
            this.uxTemplateInfo.Name = "uxTemplateInfo";
            this.uxTemplateInfo.ReadOnly = true;
            this.uxTemplateInfo.RowHeadersVisible = false;
            this.uxTemplateInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // TemplateNotFoundConflict
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxTemplateCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.uxTemplateInfo);
            this.Name = "TemplateNotFoundConflict";
            this.Controls.SetChildIndex(this.uxTemplateInfo, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.uxTemplateCombo, 0);
            ((System.ComponentModel.ISupportInitialize)(this.uxTemplateInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
