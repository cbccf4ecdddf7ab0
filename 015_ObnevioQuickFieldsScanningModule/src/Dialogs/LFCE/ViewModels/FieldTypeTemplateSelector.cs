/*
 * Chooses the WPF data template used to edit a field value by mapping the FieldValueModel's
 * FieldType to a resource key and looking that key up from the container element. Items that are
 * not a FieldValueModel, and containers that are not a FrameworkElement, fall back to the base
 * selector.
 */
using Obnevio.QuickFields.ExceptionHandling;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class FieldTypeTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
    {
      try
      {
        FrameworkElement element = container as FrameworkElement;
        if (element != null && item != null && item is FieldValueModel)
        {
          string resourceName = null;
          // A field type without a case leaves resourceName null, and the method then returns null
          // rather than the base template.
          switch (((FieldValueModel)item).Type)
          {
            case FieldType.String:
              resourceName = "FieldTypeString";
              break;
            case FieldType.Date:
              resourceName = "FieldTypeDate";
              break;
            case FieldType.Time:
              resourceName = "FieldTypeTime";
              break;
            case FieldType.DateTime:
              resourceName = "FieldTypeDateTime";
              break;
            case FieldType.List:
              resourceName = "FieldTypeList";
              break;
            case FieldType.Numeric:
              resourceName = "FieldTypeNumeric";
              break;
            case FieldType.Short:
              resourceName = "FieldTypeShort";
              break;
            case FieldType.Long:
              resourceName = "FieldTypeLong";
              break;
          }

          if (resourceName != null)
            return element.FindResource(resourceName) as DataTemplate;

          return null;
        }
      }
      catch (System.Exception ex)
      {
        QuickFieldsExceptionExtensions.HandleApplicationException(ex);
      }

      return base.SelectTemplate(item, container);
    }
  }
}
