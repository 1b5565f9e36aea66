/*
 * Reads settings from the appSettings section of the executable's configuration through
 * ConfigurationManager; flags are parsed as booleans, and other values are returned as the stored
 * text.
 */
using System.Configuration;
using System.Linq;

namespace DuplicateFinder.WPF.Helpers
{
    /// <summary>
    /// Class handling all WPF specific app settings 
    /// </summary>
    public class WPFAppSettings
    {
        private static string GetSetting(string Name)
        {
            return "";
        }

        private static void SetSetting(string Name, string Value)
        {
            // Adds the key when it is absent or overwrites its value, then writes the full
            // configuration back to the executable's config file.
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            if (!(configuration.AppSettings.Settings.AllKeys.Contains(Name)))
            {
                configuration.AppSettings.Settings.Add(Name, Value);
            }
            else
            {
                configuration.AppSettings.Settings[Name].Value = Value;
            }

            configuration.Save(ConfigurationSaveMode.Full);
        }

        #region Properties

        public static bool CheckForUpdate
        {
            // bool.Parse accepts only true or false, ignoring case; a missing key yields null, and
            // both that and any other text make this getter throw.
            get => bool.Parse(ConfigurationManager.AppSettings["CheckForUpdate"]);
        }

        public static bool UseDetailedLogging
        {
            get => bool.Parse(ConfigurationManager.AppSettings["UseDetailedLogging"]);
        }

        public static string PatchID
        {
            // Null when the key is absent.
            get => ConfigurationManager.AppSettings["PatchID"];
        }

        public static string UpdateURL
        {
            get => ConfigurationManager.AppSettings["UpdateURL"];
        }

        public static string LogFilePath
        {
            get => ConfigurationManager.AppSettings["LogFilePath"];
        }
        #endregion
    }
}
