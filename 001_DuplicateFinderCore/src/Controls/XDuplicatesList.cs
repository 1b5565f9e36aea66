using System.Collections.Generic;
using DuplicateFinder.Core.ViewModels.ListView;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Controls
{
    /// <summary>
    /// The cleaning view's list of file type filters, duplicate groups and files, drawn by the
    /// WPF head's renderer.
    /// </summary>
    public class XDuplicatesList : View
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(List<ListItemViewModel_FileTypeFilter>), typeof(XDuplicatesList), null);

        public List<ListItemViewModel_FileTypeFilter> DataSource
        {
            get => (List<ListItemViewModel_FileTypeFilter>)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }
    }
}
