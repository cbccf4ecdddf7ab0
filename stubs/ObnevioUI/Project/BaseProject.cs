// Stands in for the maker's designer library: Obnevio.Project.BaseProject, here only its error
// message box.
using System;
using System.Windows.Forms;

namespace Obnevio.Project
{
    public static class BaseProject
    {
        /// <summary>
        /// Shows the error to the user; with showDetails the whole exception text is shown.
        /// </summary>
        public static void ShowErrorMessage(Exception ex, bool showDetails)
        {
            MessageBox.Show(showDetails ? ex.ToString() : ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
