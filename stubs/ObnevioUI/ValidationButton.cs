// Stands in for the maker's WinForms control kit (Obnevio.UI): ValidationButton, a small flat
// button that shows an error mark and the error as its tool tip while ErrorMessage is set.
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class ValidationButton : Button
    {
        private readonly ToolTip toolTip = new ToolTip();
        private string errorMessage = string.Empty;

        public ValidationButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            ForeColor = Color.Red;
            Size = new Size(20, 20);
            TabStop = false;
            Visible = false;
            Click += (s, e) => toolTip.Show(errorMessage, this, Width, 0, 5000);
        }

        public bool RightToLeftLayout { get; set; }

        /// <summary>
        /// How transparent the mark is drawn while disabled (0-255).
        /// </summary>
        public int DisabledAlpha { get; set; }

        /// <summary>
        /// The error shown; empty hides the button.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value ?? string.Empty;
                Text = errorMessage.Length == 0 ? string.Empty : "!";
                toolTip.SetToolTip(this, errorMessage);
                Visible = errorMessage.Length != 0;
            }
        }
    }
}
