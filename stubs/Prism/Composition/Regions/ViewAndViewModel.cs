// Stand-in for Prism 5's MvvmHelpers.ViewAndViewModelAction: what Prism does to a view it does also to the view's
// DataContext (the view model), when that implements the same interface.
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    internal static class ViewAndViewModel
    {
        public static void Action<T>(object view, Action<T> action) where T : class
        {
            T viewAsT = view as T;
            if (viewAsT != null)
            {
                action(viewAsT);
            }
            T viewModelAsT = GetDataContext(view) as T;
            if (viewModelAsT != null && !ReferenceEquals(viewModelAsT, viewAsT))
            {
                action(viewModelAsT);
            }
        }

        /// <summary>The view's DataContext; plain objects have none (and need no WPF, so this runs under Mono).</summary>
        public static object GetDataContext(object view)
        {
            return view is DependencyObject ? FrameworkElementDataContext(view) : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object FrameworkElementDataContext(object view)
        {
            FrameworkElement element = view as FrameworkElement;
            return element != null ? element.DataContext : null;
        }

        /// <summary>False when the view or its view model answers false; true otherwise.</summary>
        public static bool All<T>(object view, Func<T, bool> predicate) where T : class
        {
            bool result = true;
            Action<T>(view, item => result = result && predicate(item));
            return result;
        }
    }
}
