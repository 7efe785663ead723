using System;
using System.Windows.Data;

namespace Tidiness.Classes.Converters
{
    public class EnumToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True when every bit of the parameter flag is set in the bound value.
            return ((Enum)value).HasFlag((Enum)parameter);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking returns DoNothing, so it never clears the flag in the source.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
