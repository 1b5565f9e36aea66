/*
 * A Xamarin.Forms view that shows the results of the external check modules after they have
 * finished. The constructor either builds the results at once, when the module manager reports it
 * is not running, or waits for the completion event. The handler unsubscribes itself and builds
 * only on success. BuildResults walks the loaded modules and sends each one, by its identifier, to
 * a builder that fills in and reveals its own caption and description labels. It hides the general
 * caption and advertisement when no builder reports success.
 */
using System.Text.RegularExpressions;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalChecksView : ContentView
    {
        public ExternalChecksView()
        {
            InitializeComponent();

            lblCaption.Text = Core.Resources.AppStrings.ExternalChecksView_Caption;

            //Build results now if the checks are finished, otherwise wait for their completion
            if (Model.ModelManager.ExternalCheckModulManager?.IsRunning == false)
            {
                // Passing the inverse of IsCanceled makes a canceled run count as unsuccessful, so
                // nothing is built.
                ExternalChecksCompleted(this, !Model.ModelManager.ExternalCheckModulManager.IsCanceled);
            }
            else
            {
                // This branch is also taken when the manager is null, because a null IsRunning
                // compared with false gives false.
                ModelEventAggregator.ExternalChecksCompleted += ExternalChecksCompleted;
            }
        }

        private void ExternalChecksCompleted(object sender, bool success)
        {
            // Unsubscribing first means each subscription is handled at most once, whether or not
            // the checks succeeded.
            ModelEventAggregator.ExternalChecksCompleted -= ExternalChecksCompleted;
            if (success)
            {
                BuildResults();
            }
        }

        private void BuildResults()
        {
            var moduleManager = Model.ModelManager.ExternalCheckModulManager;
            // These flags stay false for a module that is absent, has an unlisted identifier or
            // returns an empty result; only when both stay false is the caption hidden.
            bool AutoStartModuleBuildSuccess = false;
            bool TrashFileCleanerModuleBuildSuccess = false;
            if (moduleManager != null)
            {
                foreach (IoC.IExternalCheckModule module in moduleManager.GetLoadedCheckModules())
                {
                    string moduleID = moduleManager.GetIdentifierOfModule(module);
                    string moduleResult = moduleManager.GetResultTextOfModule(module);
                    // Identifiers other than the two listed fall through the switch, and their
                    // results are not shown.
                    switch (moduleID)
                    {
                        //AutoStarts Module
                        case "StartUpModule":
                            AutoStartModuleBuildSuccess = Build_AutoStartModuleResult(moduleResult);
                            break;
                        //TrashFileCleaner Module
                        case "TrashFileCleanerModule":
                            TrashFileCleanerModuleBuildSuccess = Build_TrashFileCleanerModuleResult(moduleResult);
                            break;
                    }
                }
            }

            //Hide caption and advertisement if no module was built with results
            if (!AutoStartModuleBuildSuccess && !TrashFileCleanerModuleBuildSuccess)
            {
                lblCaption.IsVisible = false;
                lblAdvertisement.IsVisible = false;
            }
        }
        /// <summary>
        /// Create Controls for AutoStart Module
        /// </summary>
        /// <param name="ModuleResult">Module ResultString</param>
        /// <returns>false - if error while building else true</returns>
        private bool Build_AutoStartModuleResult(string ModuleResult)
        {
            if (!string.IsNullOrEmpty(ModuleResult))
            {
                lblCaption_AutoStartModule.Text = Core.Resources.AppStrings.ExternalChecksView_Caption_AutoStartModule;

                int count = 1;
                // The first run of digits in the result text becomes the count; for example, "3
                // entries found" gives 3 and selects the formatted plural text.
                count = int.Parse(Regex.Match(ModuleResult, @"[0-9]+").Value);
                // A count of exactly 1 uses the separate singular string instead of formatting the
                // number in.
                if (count == 1)
                {
                    lblDescription_AutoStartModule.Text = Core.Resources.AppStrings.ExternalChecksView_Description_AutoStartModule_Single;
                }
                else
                {
                    lblDescription_AutoStartModule.Text = string.Format(Core.Resources.AppStrings.ExternalChecksView_Description_AutoStartModule, count);
                }
                lblCaption_AutoStartModule.IsVisible = true;
                lblDescription_AutoStartModule.IsVisible = true;
            }
            else
            {
                // The module identifier is logged in a second entry, so the log shows which
                // builder got the empty result.
                Log.Error("ExternalChecks: ModuleResult empty.");
                Log.Error("ExternalChecks: moduleID: StartUpModule");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same contract as the AutoStart builder: it returns false and logs on a null
        /// or empty result, and leaves its labels untouched.
        /// </summary>
        private bool Build_TrashFileCleanerModuleResult(string ModuleResult)
        {
            if (!string.IsNullOrEmpty(ModuleResult))
            {
                lblCaption_TrashFileCleanerModule.Text = Core.Resources.AppStrings.ExternalChecksView_Caption_TrashFileCleanerModule;
                // The whole result text is put into the format string as it is, while the
                // AutoStart builder extracts only a number.
                lblDescription_TrashFileCleanerModule.Text = string.Format(Core.Resources.AppStrings.ExternalChecksView_Description_TrashFileCleanerModule, ModuleResult);

                lblCaption_TrashFileCleanerModule.IsVisible = true;
                lblDescription_TrashFileCleanerModule.IsVisible = true;
            }
            else
            {
                Log.Error("ExternalChecks: ModuleResult empty.");
                Log.Error("ExternalChecks: moduleID: TrashFileCleanerModule");
                return false;
            }
            return true;
        }
    }
}
