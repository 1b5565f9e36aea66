/*
 * Code-behind for another resource dictionary of styles. XamlCompilation compiles its markup at
 * build time, so markup errors show up then rather than at load.
 */
using DuplicateFinder.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Resources.Whitelabel.EllemexTuneItUp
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
