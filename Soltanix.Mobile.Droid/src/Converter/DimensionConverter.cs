/*
 * Binding converter for layout sizes: true yields "wrap_content", and false yields the binding
 * parameter, which must then be a string.
 */
using Cirrious.CrossCore.Converters;
using System;
using System.Globalization;

namespace Soltanix.Mobile.Droid.Converter
{
    public class DimensionConverter : MvxValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value)
                return "wrap_content";

            return (string)parameter;
        }
    }
}
