using System;
using System.Globalization;
using System.Windows.Data;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// A changed field's label and new value as one array, the parameter the capture sources'
    /// validate commands take (StartPageFromObnevioViewModel.Validate).
    /// </summary>
    public class FieldChangeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
