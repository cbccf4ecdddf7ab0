/*
 * Picks a WPF DataTemplate for a ScanItemViewModel by mapping its Type to a resource key and
 * looking that key up from the container element. A container that is not a FrameworkElement, or
 * an item that is not a ScanItemViewModel, falls through to the base selector. An exception thrown
 * during the lookup goes to the application exception handler and also falls through to the base
 * selector.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Obnevio.QuickFields.ExceptionHandling;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// Template selector that chooses the DataTemplate that should
    /// be used to render a Scan UI item.
    /// This is based on the ScanItemType associated with the item.
    /// </summary>
    public class ScanItemTemplateSelector : DataTemplateSelector
    {
        #region DataTemplateSelector
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                FrameworkElement element = container as FrameworkElement;
                if ((element != null) && (item != null) && (item is ScanItemViewModel))
                {
                    string templateName = null;
                    switch (((ScanItemViewModel)item).Type)
                    {
                        case ScanItemType.CurrentConfiguration:
                            templateName = "CurrentConfiguration";
                            break;
                        case ScanItemType.OriginalConfiguration:
                        // These three item types share one template, so they render the same way.
                        case ScanItemType.SessionDocumentClass:
                        case ScanItemType.RecentItem:
                            templateName = "QuickAccessItem";
                            break;
                        case ScanItemType.ShowDialog:
                            templateName = "ShowDialog";
                            break;
                        case ScanItemType.Header:
                            templateName = "Header";
                            break;
                        case ScanItemType.Category:
                            templateName = "Category";
                            break;
                        case ScanItemType.Error:
                            templateName = "Error";
                            break;
                    }
                    if (templateName != null)
                    {
                        // FindResource searches outward from the container and throws when the key
                        // is not found, and the catch below handles that. If the resource exists
                        // but is not a DataTemplate, the as cast gives null.
                        return element.FindResource(templateName) as DataTemplate;
                    }
                    // A ScanItemViewModel whose Type matches no case gets null here, not the base
                    // selector's result.
                    return null;
                }
            }
            catch(Exception ex) { ex.HandleApplicationException(); }
            return base.SelectTemplate(item, container);
        }
        #endregion
    }
}
