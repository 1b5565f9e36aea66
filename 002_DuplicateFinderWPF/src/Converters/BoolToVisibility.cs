using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DuplicateFinder.WPF.Converters
{
    /// <summary>
    /// Maps true to Visible and false to Collapsed, and back again, treating both Hidden and
    /// Collapsed as false.
    /// </summary>
    public class BoolToVisibility : IValueConverter
    {
        /// <summary>
        /// A value that is not a boxed bool throws on the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (Visibility)value != Visibility.Hidden && (Visibility)value != Visibility.Collapsed;
    }
}
