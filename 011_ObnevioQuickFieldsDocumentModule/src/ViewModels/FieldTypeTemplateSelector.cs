/*
 * Maps a field value view model to the DataTemplate resource key used to edit it. A
 * DynamicFieldValueViewModel always gets FieldTypeDynamic, whatever its field type, and other
 * values are keyed by FieldType through the switch. Items that are not field value view models, a
 * container that is not a FrameworkElement, and any exception from the lookup all go to the base
 * selector.
 */
using Obnevio.QuickFields.ExceptionHandling;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class FieldTypeTemplateSelector : DataTemplateSelector
    {

        /// <summary> When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> based on custom logic.</summary>
        /// <returns> Returns a <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null. </returns>
        /// <param name="item"> The data object for which to select the template. We expect this to be a field value </param>
        /// <param name="container"> The element the template is applied to </param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                FrameworkElement element = container as FrameworkElement;
                if (element != null && item != null && item is FieldValueViewModel)
                {
                    string templateKey = null;
                    // This check comes before the switch because a dynamic value is also a
                    // FieldValueViewModel with an ordinary FieldType, which would otherwise select
                    // a static template.
                    if (item is DynamicFieldValueViewModel)
                    {
                        templateKey = "FieldTypeDynamic";
                    }
                    else
                    {
                        // A FieldType with no case leaves the key null.
                        switch ((item as FieldValueViewModel).FieldType)
                        {
                            case Configuration.FieldType.Text:
                                templateKey = "FieldTypeString";
                                break;
                            case Configuration.FieldType.Date:
                                templateKey = "FieldTypeDate";
                                break;
                            case Configuration.FieldType.Time:
                                templateKey = "FieldTypeTime";
                                break;
                            case Configuration.FieldType.DateTime:
                                templateKey = "FieldTypeDateTime";
                                break;
                            case Configuration.FieldType.List:
                                templateKey = "FieldTypeList";
                                break;
                            case Configuration.FieldType.Number:
                                templateKey = "FieldTypeNumeric";
                                break;
                            case Configuration.FieldType.Binary:
                                templateKey = "FieldTypeBinary";
                                break;
                            case Configuration.FieldType.ShortInteger:
                                templateKey = "FieldTypeShort";
                                break;
                            case Configuration.FieldType.LongInteger:
                                templateKey = "FieldTypeLong";
                                break;
                        }
                    }
                    
                    // A null key returns null, so an unmapped field type shows no template instead
                    // of the base choice. A key missing from the resources makes FindResource
                    // throw, which reaches the catch and then the base fallback.
                    return (templateKey == null) ? null : element.FindResource(templateKey) as DataTemplate;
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
