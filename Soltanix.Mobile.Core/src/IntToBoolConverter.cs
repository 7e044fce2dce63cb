/*
 * MvvmCross converter between int and bool for bindings. Any non-zero int, including a negative
 * one, becomes true, and converting back gives 1 or 0, so 5 round-trips to 1.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Soltanix.Mobile.Core
{
    public class IntToBoolConverter
        : MvxValueConverter<int, bool>
    {
        protected override bool Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != 0);
        }

        protected override int ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? 1 : 0 ;
        }
    }
}
