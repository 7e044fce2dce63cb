/*
 * Binding converter that adds the integer given as the converter parameter and subtracts it again
 * when converting back; with parameter "1", 4 becomes 5, and 5 converts back to 4.
 */
using System; 
using Cirrious.CrossCore.Converters;
using System.Globalization;

namespace Soltanix.Mobile.Droid.Converter
{
    public class IntOffsetValueConverter : MvxValueConverter<int, int>
    {
        protected override int Convert(int value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is turned into a string before parsing, so both an int and a numeric
            // string work; a missing or non-numeric parameter makes int.Parse throw.
            return value + int.Parse(parameter + string.Empty);
        }

        protected override int ConvertBack(int value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value - int.Parse(parameter + string.Empty);
        }
    }
}
