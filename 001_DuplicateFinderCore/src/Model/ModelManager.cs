/*
 * Static access point to the model's shared services, resolved through Xamarin.Forms
 * DependencyService. FileSystemHelper and Updater are looked up again on each access, while the
 * external check module manager and the algorithms object are created once and kept in static
 * fields.
 */
using DuplicateFinder.Core.IoC;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Model
{
    public class ModelManager
    {
        public static IFileSystemHelper FileSystemHelper => DependencyService.Get<IFileSystemHelper>();
        public static IUpdater Updater=> DependencyService.Get<IUpdater>();

        private static IExternalCheckModuleManager externalCheckModulManager_=null;
        public static IExternalCheckModuleManager ExternalCheckModulManager
        {
            get
            {
                if (externalCheckModulManager_ == null)
                {
                    externalCheckModulManager_ = DependencyService.Get<IExternalCheckModuleManager>();
                    // If no implementation is registered or Init returns anything but true, the
                    // field is reset to null, so the next access retries the lookup and Init, and
                    // callers may receive null.
                    if (externalCheckModulManager_?.Init() != true)
                    {
                        externalCheckModulManager_ = null; 
                    }
                }

                return externalCheckModulManager_;
            }
        }

        private static DuplicateFinderAlgorithms algorithms_;
        public static DuplicateFinderAlgorithms Algorithms
        {
            get
            {
                // One shared instance; its constructor subscribes to DeleteFilesComplete, so
                // creating it once avoids repeated subscriptions.
                if (algorithms_ == null)
                    algorithms_ = new DuplicateFinderAlgorithms();
                return algorithms_;
            }
        }
    }
}
