/*
 * Maps a file type to its localised display name from AppStrings, for one-way bindings.
 */
using System;
using System.Globalization;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Resources;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Converters
{
    /// <summary>
    /// A FileType? as its display name; null is the filter of all file types.
    /// </summary>
    public class FileTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "as FileType?" gives null both for null and for any value that is not a boxed
            // FileType. Every such value falls to the default branch, so it shows the all-types
            // label too.
            switch (value as FileType?)
            {
                case FileType.image: return AppStrings.FileType_Picture;
                case FileType.audio: return AppStrings.FileType_Audio;
                case FileType.video: return AppStrings.FileType_Video;
                case FileType.document: return AppStrings.FileType_Document;
                case FileType.other: return AppStrings.FileType_Other;
                default: return AppStrings.CleaningView_FilterAll;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
