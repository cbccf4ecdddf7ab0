// Stands in for the capture engines' own setup and options dialogs: a grid of the engine's
// properties; OK writes the edited values back, converted to each property's type.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    public class EngineSettingsForm : Form
    {
        private readonly IBPEngineEx engine;
        private readonly DataGridView grid = new DataGridView();

        public EngineSettingsForm(IBPEngineEx engine, DialogExTypeEnum dialog)
        {
            this.engine = engine;
            Text = "Capture engine: " + dialog;
            Width = 480;
            Height = 420;
            StartPosition = FormStartPosition.CenterScreen;

            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("Name", "Property");
            grid.Columns.Add("Value", "Value");
            grid.Columns[0].ReadOnly = true;
            foreach (string name in ((Array)engine.GetPropertyNames()).Cast<string>().OrderBy(n => n))
            {
                object value = engine[name];
                int row = grid.Rows.Add(name, value is IEnumerable && !(value is string) ? string.Join(";", ((IEnumerable)value).Cast<object>()) : Convert.ToString(value, CultureInfo.InvariantCulture));
                grid.Rows[row].Cells[1].ReadOnly = value is IEnumerable && !(value is string);
            }

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.Click += (s, e) => Apply();
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(grid);
            Controls.Add(buttons);
        }

        private void Apply()
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Cells[1].ReadOnly)
                {
                    continue;
                }
                string name = (string)row.Cells[0].Value;
                string text = Convert.ToString(row.Cells[1].Value, CultureInfo.InvariantCulture) ?? string.Empty;
                object current = engine[name];
                engine[name] = current == null ? text : Convert.ChangeType(text, current.GetType(), CultureInfo.InvariantCulture);
            }
        }
    }
}
