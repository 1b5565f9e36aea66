/*
 * Converts a ulong byte count into display text by passing it to GlobalsCore.SizeInBytesToString.
 */
using System;
using System.Globalization;
using DuplicateFinder.Core.Helpers;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Converters
{
    /// <summary>
    /// A size in bytes (ulong) as text, in 1024-based units.
    /// </summary>
    public class FileSizeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs exactly a boxed ulong: an int or a long throws InvalidCastException,
            // and null throws NullReferenceException.
            return GlobalsCore.SizeInBytesToString((ulong)value, true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
