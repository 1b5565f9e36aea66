/*
 * Loads the base XAML styles, then overlays a brand-specific style dictionary chosen from the
 * current whitelabel setting, and finally applies DPI scaling to the merged dictionary.
 */
using DuplicateFinder.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            InitializeComponent();
            ResourceDictionary resources = new ResourceDictionary();
            switch(GlobalsCore.CurrentWhitelabelName)
            {
                case GlobalsCore.WhitelabelName.DuplicateFinderFree:
                    resources = new Whitelabel.DuplicateFinderFree.Styles();
                    break;
                case GlobalsCore.WhitelabelName.EllemexTuneItUp:
                    resources = new Whitelabel.EllemexTuneItUp.Styles();
                    break;
                case GlobalsCore.WhitelabelName.PCCT2020:
                    // This case keeps the empty dictionary, so only the base XAML styles remain.
                    break;
            }

			foreach (var key in resources.Keys)
			{
				// Assigning existing keys lets brand values replace base ones, since Add would
				// throw on a duplicate key.
				if (this.ContainsKey(key))
					this[key] = resources[key];
				else
					Add(key, resources[key]);
			}

			// This runs after the merge, so it receives the brand overrides too.
			GlobalsCore.DPIScaleSizes(this);
        }
    }
}
