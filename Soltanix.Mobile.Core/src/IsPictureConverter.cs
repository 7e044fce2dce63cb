/*
 * Turns a MediaType into a bool for MvvmCross bindings, giving true only for MediaType.Picture;
 * converting back is unsupported, so it only suits one-way bindings.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core
{
    public class IsPictureConverter : MvxValueConverter<MediaType, bool>
    {
        protected override bool Convert(MediaType value, Type targetType, object parameter, CultureInfo culture)
        {
            return MediaType.Picture == value;
        }

        protected override MediaType ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
