/*
 * Resolves a conflict over a named field's values by letting the user map them to a template
 * field, map them to another field, or discard them. The values are shown one per line in a
 * read-only box. Every radio and combo change runs UpdateUIState, which enables only the combo
 * whose radio is checked and enables Resolve only for a complete choice. Both combos fill lazily
 * through delay-load handlers, from the QFFields carried by FieldValueConflictEvent. OnResolved
 * writes the chosen item into FieldToSet, where null means discard. ProcessDialogKey turns Enter
 * into a walk through the choices.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using LFSO110Lib;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.Properties;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.Project;
using Obnevio.UI;

namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    internal partial class FieldValueConflict : ConflictUIBase
    {
        public FieldValueConflict()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when ConflictItem is not a FieldValueConflictEvent.
        /// </summary>
        protected FieldValueConflictEvent ConflictEvent => this.ConflictItem as FieldValueConflictEvent;

        protected override void OnLoad(EventArgs e)
        {
            // Resolve starts in the state that matches the checked choice. A radio or combo change
            // runs UpdateUIState again.
            this.UpdateUIState();

            // If ConflictItem is some other type, or FieldValue is null, the value box stays
            // empty.
            FieldValueConflictEvent args = this.ConflictItem as FieldValueConflictEvent;
            if (args != null)
            {
                var values = args.FieldValue;
                if (values != null)
                {
                    var builder = new StringBuilder();
                    foreach (var value in values)
                    {
                        // Each value becomes one line through its ToString, so values {"A", "B"}
                        // show as A and B on two lines, each ending in a newline.
                        builder.AppendLine(value.ToString());
                    }
                    this.uxFieldValue.Text = builder.ToString();
                }
            }
            // Discard is checked by default in the designer, so focus starts on the choice that is
            // already selected.
            this.uxDiscardValue.Select();
            base.OnLoad(e);
        }

        protected override void OnResolved()
        {
            if (this.uxDiscardValue.Checked)
            {
                //confirm that they really mean to discard the value
                PromptResult result;
                using (var prompt = new MessageBoxPrompt("FieldValueConflict_Discard", Resources.FieldValueConflict_Discard, DialogResult.Yes, true, MessageBoxButtons.YesNo))
                {
                    // In a Yes/No box, Button2 is No.
                    prompt.ButtonsToDisableOnNotShowAgain.Add(MessageBoxDefaultButton.Button2);
                    result = prompt.Show(this, Resources.FieldValueConflict_DiscardMessage, BaseProject.Name);
                }

                // Any answer other than Yes sets ConflictResult to None. On both answers the
                // method then returns without assigning FieldToSet and without calling
                // base.OnResolved.
                if (result.Result != DialogResult.Yes)
                {
                    this.ConflictResult = MetadataUpdater.ConflictResult.None;
                }

                return;
            }

            // If the checked combo has no selection, or its item is not IValued, FieldToSet
            // becomes null, which ShouldDiscard reads as discard.
            IValued fieldToSet = null;
            if (this.uxChooseIndieField.Checked)
            {
                fieldToSet = this.uxIndieFieldCombo.SelectedItem as IValued;
            }
            else if (this.uxChooseTemplateField.Checked)
            {
                fieldToSet = this.uxTemplateFieldCombo.SelectedItem as IValued;
            }
            this.ConflictEvent.FieldToSet = fieldToSet;

            base.OnResolved();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool processed = false;
            // Only Return is handled. On a radio, Enter goes to Resolve if that choice is
            // complete, otherwise to the combo or the next radio, cycling discard → template →
            // other field → discard.
            if (keyData == Keys.Return)
            {
                //pressing enter on a radio button selects that radio button and then moves to the next thing to pick
                if (this.uxDiscardValue.ContainsFocus)
                {
                    processed = true;
                    if (uxDiscardValue.Checked)
                        this.FocusResolveButton();
                    else
                        uxChooseTemplateField.Select();
                }
                else if (this.uxChooseTemplateField.ContainsFocus)
                {
                    processed = true;
                    if (uxChooseTemplateField.Checked)
                    {
                        if (uxTemplateFieldCombo.SelectedItem != null)
                            this.FocusResolveButton();
                        else
                            uxTemplateFieldCombo.Select();
                    }
                    else
                        uxChooseIndieField.Select();
                }
                else if (this.uxChooseIndieField.ContainsFocus)
                {
                    processed = true;
                    if (uxChooseIndieField.Checked)
                    {
                        if (uxIndieFieldCombo.SelectedItem != null)
                            this.FocusResolveButton();
                        else
                            uxIndieFieldCombo.Select();
                    }
                    else
                        uxDiscardValue.Select();
                }
                //pressing enter when in the combo boxes applies the choice
                else if (this.uxTemplateFieldCombo.ContainsFocus)
                {
                    // Enter in a combo with no selection is still consumed, so focus stays in the
                    // combo.
                    processed = true;
                    if (uxTemplateFieldCombo.SelectedItem != null)
                        this.FocusResolveButton();
                }
                else if (this.uxIndieFieldCombo.ContainsFocus)
                {
                    processed = true;
                    if (uxIndieFieldCombo.SelectedItem != null)
                        this.FocusResolveButton();
                }
                else if (this.uxFieldValue.ContainsFocus)
                {
                    // From the value box, Enter goes to Resolve if it is enabled, otherwise back
                    // to the discard radio.
                    processed = true;
                    if (ResolveEnabled)
                        FocusResolveButton();
                    else
                        uxDiscardValue.Select();
                }
            }
            // Other keys, and Return from any control not listed above, fall through to the base
            // handling.
            return processed || base.ProcessDialogKey(keyData);
        }

        #region Load Data

        private void HandleTemplateFieldCombo_DelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            // Lists only the current template's fields, each labelled by its name.
            foreach (FieldProperties field in this.ConflictEvent.Fields.Template.Fields)
            {
                e.Add(new Display<FieldProperties>(field, field.Name));
            }
        }

        /// <summary>
        /// Lists the additional fields first, then every database template field whose name is not
        /// already used by the template or the additional fields. Names are compared
        /// case-insensitively, so a template field "Invoice" hides database field "INVOICE".
        /// </summary>
        private void HandleIndieFieldCombo_DelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            //go get all additional attribute templates not already in the template
            HashSet<string> usedNames = new HashSet<string>();
            List<object> items = new List<object>();
            foreach (var field in this.ConflictEvent.Fields.Template.Fields)
            {
                usedNames.Add(field.Name.ToLowerInvariant());
            }
            foreach (var field in this.ConflictEvent.Fields.AdditionalFields)
            {
                usedNames.Add(field.Name.ToLowerInvariant());
                items.Add(new Display<FieldProperties>(field, field.Name));
            }

            // The database object comes from UpdateContext's service lookup.
            var allFields = ((ILFDatabase)UpdateContext.GetService(typeof(ILFDatabase))).GetAllTemplateFields();
            // The collection is read with 1-based indexes, from 1 through Count.
            for (int i = 1; i <= allFields.Count; i++)
            {
                var field = (ILFTemplateField)allFields[i];
                if (!usedNames.Contains(field.Name.ToLowerInvariant()))
                {
                    var display = new Display<ILFTemplateField>(field, field.Name);
                    items.Add(display);
                }
            }
            // List<object>.Sort uses each item's default comparison, so Display<FieldProperties>
            // and Display<ILFTemplateField> items must be comparable with each other.
            items.Sort();

            e.AddRange(items);
        }

        #endregion

        /// <summary>
        /// The radios are mutually exclusive, so at most one combo branch sets validChoice, and a
        /// checked discard always wins. For example, with the template radio checked and nothing
        /// selected, Resolve is disabled.
        /// </summary>
        private void UpdateUIState()
        {
            bool validChoice = false;

            this.uxIndieFieldCombo.Enabled = this.uxChooseIndieField.Checked;
            if (this.uxIndieFieldCombo.Enabled)
            {
                validChoice = this.uxIndieFieldCombo.SelectedItem != null;
            }
            this.uxTemplateFieldCombo.Enabled = this.uxChooseTemplateField.Checked;
            if (this.uxTemplateFieldCombo.Enabled)
            {
                validChoice = this.uxTemplateFieldCombo.SelectedItem != null;
            }
            if (uxDiscardValue.Checked)
            {
                validChoice = true;
            }

            this.ResolveEnabled = validChoice;
        }

        /// <summary>
        /// All five handlers below only re-run UpdateUIState.
        /// </summary>
        private void HandleTemplateFieldCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateUIState();
        }

        private void HandleChooseIndieField_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUIState();
        }

        private void HandleIndieFieldCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateUIState();
        }

        private void HandleChooseTemplateField_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUIState();
        }

        private void HandleDiscardValue_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateUIState();
        }
    }

    /// <summary>
    /// Carries one conflict: the field name, its values, the field set used to fill both combos,
    /// and the target chosen on resolve.
    /// </summary>
    internal class FieldValueConflictEvent
    {
        private string fieldName;
        private object[] fieldValue;
        private QuickFields.ComponentModel.QFFields fields;
        private IValued fieldToSet;

        public FieldValueConflictEvent(string fieldName, object[] fieldValue, QuickFields.ComponentModel.QFFields fields)
        {
            this.fieldName = fieldName;
            this.fieldValue = fieldValue;
            this.fields = fields;
        }

        public string FieldName => fieldName;

        public object[] FieldValue => fieldValue;

        public QuickFields.ComponentModel.QFFields Fields => fields;

        public IValued FieldToSet
        {
            get { return fieldToSet; }
            set { fieldToSet = value; }
        }

        /// <summary>
        /// True both for an explicit discard and when no mapping target was set.
        /// </summary>
        public bool ShouldDiscard => fieldToSet == null;
    }
}
