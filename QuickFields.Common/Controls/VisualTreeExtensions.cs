/*
 * Searches the WPF element tree around a given element. Every child search goes through
 * GetChildrenOfType, a breadth-first walk driven by a queue, so a single-result helper returns a
 * match nearest the parent and stops the walk there. Parent searches climb one step at a time
 * through GetParent, which takes the visual parent when there is one and otherwise the logical
 * parent. They start at the element's parent and never test the element itself.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Obnevio.QuickFields.Controls
{
    /// <summary>
    /// Finds elements in the visual tree: children by type or name (recursive: the whole
    /// subtree, breadth first), and parents by type or name.
    /// </summary>
    public static class VisualTreeExtensions
    {
        public static T GetChildOfType<T>(this DependencyObject parent, bool recursive) where T : DependencyObject
        {
            // Only the first yielded item is read, so the walk stops here and does no further
            // work.
            foreach (T child in parent.GetChildrenOfType<T>(recursive, false))
            {
                return child;
            }
            return null;
        }

        /// <param name="includeNested">With recursive, also searches inside the matches found.</param>
        public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject parent, bool recursive, bool includeNested) where T : DependencyObject
        {
            // Because this is an iterator, the null check and the whole walk run only when the
            // result is enumerated, not when the method is called.
            if (parent == null)
            {
                yield break;
            }
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    T match = child as T;
                    if (match != null)
                    {
                        yield return match;
                    }
                    // A match's subtree is skipped unless includeNested is set. Example: for Grid
                    // > Border > Border, searching for Border without includeNested yields only
                    // the outer Border. Without recursive nothing is queued, so only the parent's
                    // direct children are seen.
                    if (recursive && (match == null || includeNested))
                    {
                        queue.Enqueue(child);
                    }
                }
            }
        }

        /// <summary>The descendants (or, not recursive, the children) with the given name.</summary>
        public static IEnumerable<FrameworkElement> GetChildrenWithName(this DependencyObject parent, string name, bool recursive)
        {
            // ToList runs the walk at once. includeNested must be true here, or any
            // FrameworkElement that did not have the name would hide all of its descendants from
            // the search.
            return parent.GetChildrenOfType<FrameworkElement>(recursive, true).Where(child => child.Name == name).ToList();
        }

        public static FrameworkElement GetChildWithName(this DependencyObject parent, string name, bool recursive)
        {
            foreach (FrameworkElement child in parent.GetChildrenOfType<FrameworkElement>(recursive, true))
            {
                if (child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }

        public static T GetParentOfType<T>(this DependencyObject child) where T : DependencyObject
        {
            // Returns null when the child is null or no ancestor is a T.
            DependencyObject current = child == null ? null : GetParent(child);
            while (current != null && !(current is T))
            {
                current = GetParent(current);
            }
            return current as T;
        }

        /// <param name="recursive">False: only the direct parent is checked.</param>
        public static DependencyObject GetParentOfType(this DependencyObject child, string name, bool recursive)
        {
            DependencyObject current = child == null ? null : GetParent(child);
            while (current != null)
            {
                if (current is FrameworkElement element && element.Name == name)
                {
                    return current;
                }
                // With recursive false, a direct parent that does not have the name ends the
                // search.
                if (!recursive)
                {
                    return null;
                }
                current = GetParent(current);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            // VisualTreeHelper.GetParent accepts only visuals, so other elements go straight to
            // the logical tree. A visual that has no visual parent falls back to its logical
            // parent.
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            }
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
