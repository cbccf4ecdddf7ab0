/*
 * Picks the WPF data template for a tree item by mapping a FolderViewModel's Type to a resource
 * key and looking that key up from the container element's resources. Any exception during the
 * lookup is handed to HandleApplicationException, after which the base selector's result is
 * returned.
 */
using Obnevio.QuickFields.ExceptionHandling;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class FolderTypeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            try
            {
                // select template based on FolderViewModelType
                FrameworkElement element = container as FrameworkElement;

                // Only FolderViewModel items hosted in a FrameworkElement are mapped; every other
                // item or container goes straight to the base selector.
                if (element != null && item != null && item is FolderViewModel)
                {
                    string templateName = null;
                    switch (((FolderViewModel)item).Type)
                    {
                        case FolderViewModel.FolderType.Document:
                            templateName = "Document";
                            break;
                        case FolderViewModel.FolderType.Folder:
                            templateName = "Folder";
                            break;
                        case FolderViewModel.FolderType.Repository:
                            templateName = "Repository";
                            break;
                        case FolderViewModel.FolderType.UnidentifiedDocuments:
                            templateName = "UnidentifiedDocuments";
                            break;
                    }

                    // A Type value not covered by the switch leaves the name null, and null is
                    // returned here rather than the base result.
                    if (templateName != null)
                    {
                        return element.FindResource(templateName) as DataTemplate;
                    }
                    return null;
                }

            }
            catch (Exception ex)
            {
                // A key missing from the resources makes FindResource throw, which lands here.
                ex.HandleApplicationException();
            }

            return base.SelectTemplate(item, container);
        }
    }
}
