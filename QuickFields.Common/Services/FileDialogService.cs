/*
 * Shows a WPF save dialog set up from the arguments, which adds the default extension and asks
 * before overwriting, and returns the chosen path or null.
 */
using Microsoft.Win32;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Asks for a file with the system's save dialog (WPF).
    /// </summary>
    public class FileDialogService : IFileDialogService
    {
        public string SaveFile(string title, string initialDirectory, string fileName, string defaultExtension, string filter, int filterIndex)
        {
            var dialog = new SaveFileDialog
            {
                Title = title,
                InitialDirectory = initialDirectory,
                FileName = fileName,
                DefaultExt = defaultExtension,
                AddExtension = true,
                Filter = filter,
                FilterIndex = filterIndex,
                OverwritePrompt = true
            };
            // ShowDialog returns a nullable bool, and only true counts as a chosen file, so a
            // cancelled or closed dialog gives null.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
