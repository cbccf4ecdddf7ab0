/*
 * Chooses the container template for an item: a FieldGroupCollectionViewModel gets
 * MultiFieldContainerTemplate and any other non-null item gets SingleFieldContainerTemplate,
 * looked up through the container's resources. A null item, a container that is not a
 * FrameworkElement, or a lookup that throws falls back to the base selector.
 */
using Obnevio.QuickFields.ExceptionHandling;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class FieldContainerDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                FrameworkElement element = container as FrameworkElement;

                if (element != null && item != null)
                {
                    String templateName = (item is FieldGroupCollectionViewModel) ? "MultiFieldContainerTemplate" : "SingleFieldContainerTemplate";
                    return element.FindResource(templateName) as DataTemplate;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            return base.SelectTemplate(item, container);
        }
    }
}
