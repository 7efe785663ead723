using System;
using System.Windows.Data;

namespace Tidiness.Classes.Converters
{
    public class EnumToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True when the bound value is the parameter's member; HasFlag would hold for any value
            // against a zero member such as Action.Move.
            return value.Equals(parameter);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking returns DoNothing, so it never clears the flag in the source.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
