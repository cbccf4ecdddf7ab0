using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Obnevio.QuickFields.Utilities
{
    /// <summary>
    /// Helpers for what the client shows.
    /// </summary>
    public static class UIUtil
    {
        /// <summary>
        /// The folder names of a repository path such as \Invoices\%(Field.Year): split at the
        /// backslashes outside tokens, without the leading and trailing one. Consecutive
        /// backslashes give an empty part.
        /// </summary>
        public static List<string> GetPathParts(this string path)
        {
            var parts = new List<string>();
            if (string.IsNullOrEmpty(path))
            {
                return parts;
            }

            string trimmed = path.Trim().Trim('\\');
            int depth = 0;
            int start = 0;
            for (int i = 0; i < trimmed.Length; i++)
            {
                if (trimmed[i] == '(' && i > 0 && trimmed[i - 1] == '%')
                {
                    depth++;
                }
                else if (trimmed[i] == ')' && depth > 0)
                {
                    depth--;
                }
                else if (trimmed[i] == '\\' && depth == 0)
                {
                    parts.Add(trimmed.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(trimmed.Substring(start));
            return parts;
        }

        /// <summary>
        /// Shows a message box over the main window, with a warning or error icon.
        /// </summary>
        public static System.Windows.MessageBoxResult ShowMessageBox(string message, System.Windows.MessageBoxButton buttons, bool isWarning, bool isError)
        {
            var icon = isError ? System.Windows.MessageBoxImage.Error : isWarning ? System.Windows.MessageBoxImage.Warning : System.Windows.MessageBoxImage.Information;
            System.Windows.Window owner = System.Windows.Application.Current?.MainWindow;
            return owner != null
                ? System.Windows.MessageBox.Show(owner, message, "Quick Fields", buttons, icon)
                : System.Windows.MessageBox.Show(message, "Quick Fields", buttons, icon);
        }

        /// <summary>
        /// Page numbers as ranges, in ascending order: 1, 2, 3, 5 gives "1-3, 5".
        /// </summary>
        public static string GetPagesSummary(int[] pageNumbers)
        {
            var parts = new List<string>();
            int[] sorted = pageNumbers.Distinct().OrderBy(n => n).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                int first = sorted[i];
                while (i + 1 < sorted.Length && sorted[i + 1] == sorted[i] + 1)
                {
                    i++;
                }
                parts.Add(first == sorted[i] ? first.ToString() : first + "-" + sorted[i]);
            }
            return string.Join(", ", parts);
        }

        /// <summary>
        /// Whether any part of the element is inside the container's visible area (checked on the
        /// container's dispatcher).
        /// </summary>
        public static bool IsUserVisible(FrameworkElement element, FrameworkElement container, Dispatcher dispatcher)
        {
            return dispatcher.Invoke(() =>
            {
                if (element == null || !element.IsVisible || !container.IsAncestorOf(element))
                {
                    return false;
                }
                Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
                return new Rect(0, 0, container.ActualWidth, container.ActualHeight).IntersectsWith(bounds);
            });
        }
    }
}
