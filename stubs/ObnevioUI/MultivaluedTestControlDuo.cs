// Stands in for the maker's WinForms control kit (Obnevio.UI): MultivaluedTestControlDuo, a test
// input (one value a line) and the result the owner computes for it (PerformTest).
using System;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class MultivaluedTestControlDuo : UserControl
    {
        private readonly TextBox input = new TextBox { Multiline = true, Dock = DockStyle.Left, Width = 160, ScrollBars = ScrollBars.Vertical };
        private readonly TextBox output = new TextBox { Multiline = true, Dock = DockStyle.Fill, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public MultivaluedTestControlDuo()
        {
            Controls.Add(output);
            Controls.Add(input);
            input.TextChanged += (s, e) => PerformTestWithCurrentValues();
        }

        /// <summary>
        /// Asks for the result (Value) of the test values (UserData).
        /// </summary>
        public event EventHandler<RequestEventArgs<string[], string[]>> PerformTest;

        public string[] TestValues
        {
            get { return input.Lines; }
            set { input.Lines = value ?? new string[0]; }
        }

        public string[] Results
        {
            get { return output.Lines; }
        }

        public void PerformTestWithCurrentValues()
        {
            var request = new RequestEventArgs<string[], string[]>(input.Lines);
            PerformTest?.Invoke(this, request);
            output.Lines = request.Value ?? new string[0];
        }
    }
}
