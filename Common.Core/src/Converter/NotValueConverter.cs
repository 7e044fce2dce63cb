/*
 * Inverts a boolean in both directions, so a two-way binding round-trips, for example true shown
 * as false and written back as true.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Common.Core.Converter
{
    public class NotValueConverter : MvxValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }

        protected override bool ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
