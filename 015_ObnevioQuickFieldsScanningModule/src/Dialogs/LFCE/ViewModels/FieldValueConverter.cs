/*
 * Formats a field value for display in a multi-binding whose first value is the field value and
 * whose second is its FieldType. Dates, and strings that parse as dates, are converted to local
 * time and printed with the culture's short date pattern, short time pattern or both, depending on
 * the field type. Unsigned and decimal numbers become strings, null becomes empty, and anything
 * else passes through. Conversion is one-way.
 */
using Obnevio;
using System;
using System.Windows.Data;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class FieldValueConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      object fieldValue = values[0];
      // The cast throws if the second binding value is not a FieldType.
      FieldType fieldType = (FieldType)values[1];

      if (fieldValue is DateTime)
      {
        // ToLocalTime treats a value of Kind Unspecified as UTC and leaves a Local value
        // unchanged.
        DateTime dt = ((DateTime)fieldValue).ToLocalTime();
        if (fieldType == FieldType.Date)
        {
          return dt.ToString(culture.DateTimeFormat.ShortDatePattern);
        }
        else if (fieldType == FieldType.Time)
        {
          return dt.ToString(culture.DateTimeFormat.ShortTimePattern);
        }
        else if (fieldType == FieldType.DateTime)
        {
          return dt.ToString(culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern);
        }
      }
      else if (fieldValue is string)
      {
        DateTime dateTime;
        // Parsing uses the current culture, while formatting uses the binding's culture. With
        // AssumeLocal, a string without an offset is read as local time, so the ToLocalTime call
        // below leaves it as it is. A string that does not parse, or a date under a non-date field
        // type, falls through and is returned unchanged.
        bool isDateTime = DateTime.TryParse((string)fieldValue, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeLocal, out dateTime);
        if (isDateTime)
        {
          dateTime = dateTime.ToLocalTime();
          if (fieldType == FieldType.Date)
          {
            return dateTime.ToString(culture.DateTimeFormat.ShortDatePattern);
          }
          else if (fieldType == FieldType.Time)
          {
            return dateTime.ToString(culture.DateTimeFormat.ShortTimePattern);
          }
          else if (fieldType == FieldType.DateTime)
          {
            return dateTime.ToString(culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern);
          }
        }
      }
      else if (fieldValue is uint)
      {
        return fieldValue.ToString();
      }
      else if (fieldValue is ushort)
      {
         return fieldValue.ToString();
      }
      else if (fieldValue is decimal)
      {
        return fieldValue.ToString();
      }
      else if (fieldValue == null)
      {
        return string.Empty;
      }

      return fieldValue;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
