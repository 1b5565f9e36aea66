/*
 * Code-behind for a XAML resource dictionary of styles. The constructor loads the compiled markup
 * through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Resources.Whitelabel.DuplicateFinderFree
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            InitializeComponent();
        }
    }
}
