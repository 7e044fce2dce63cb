/*
 * Turns a FluentValidation result into the error text for one property, for showing beside a bound
 * field.
 */
using System;
using System.Linq;
using Cirrious.CrossCore.Converters;
using FluentValidation.Results;
using System.Globalization;

namespace Common.Core.Converter
{
    public class ValidationResultErrorMessageValueConverter : MvxValueConverter<ValidationResult, string>
    {
        /// <summary>
        /// The binding parameter names the property; matching messages are joined with newlines, so
        /// two errors on one property give "first\nsecond". A null result, no matches or a null
        /// parameter, whose exception is caught, all give an empty string.
        /// </summary>
        protected override string Convert(ValidationResult value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return string.Empty;

                const string separator = "\n";
                return string.Join(separator, value.Errors.Where(e => e.PropertyName == parameter.ToString()).Select(e => e.ErrorMessage ));
            }
            catch 
            {
                return string.Empty;
            }
        }
    }
}
