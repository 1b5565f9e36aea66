/*
 * Shared static helpers for the desktop app: byte-size text, paths derived from the running
 * executable, embedded image lookup, lazily parsed command-line switches and DPI scaling of
 * resource dictionaries. ResourceDirectory builds on WorkingDirectory, which builds on
 * MainExePath, so these file locations follow the process's main module. CommandLineArgs reads the
 * process arguments once into a CommandlineArgs object and caches it in a static field.
 * DPIScaleSizes walks a ResourceDictionary and its merged dictionaries on WPF only, multiplying
 * size-like entries by the factor from the IWPFMainWindow service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.IO;

using Xamarin.Forms;

using DuplicateFinder.Core.IoC;
using System.Xml.Serialization;
using System.Drawing;
using Size = System.Drawing.Size;

using DuplicateFinder.Core.Helpers.Logging;

namespace DuplicateFinder.Core.Helpers
{
    /// <summary>
    /// Holds the parsed switches: -1 in a StartPos or StartSize part and 0 in DPIScalingFactor are
    /// what remain when a switch is absent or its number does not parse.
    /// </summary>
    public class CommandlineArgs
    {
        public string SearchPath = "";
        public string LogFilePath = "";
        public string Language = "";
        public bool NoSplashScreen = false;
        public bool NoFadeInAnimation = false;
        public bool NoCheckForUpdate = false;
        public bool StartedByMe = false;

        public Size StartPos = new Size(-1, -1);
        public Size StartSize = new Size(-1, -1);
        public double DPIScalingFactor = 0;
    }

    public class GlobalsCore
    {
        /// <summary>
        /// Picks the largest unit the value reaches, dividing by 1000 per step, or by 1024 when
        /// dual is true, and keeps two decimals in the current culture's format. Example: 1536
        /// gives "1.50 kB" with dual and "1.54 kB" without. Values from 1 up to one unit print as
        /// whole "Byte", and 0 prints "0 Bytes".
        /// </summary>
        public static string SizeInBytesToString(ulong SizeInBytes, bool dual)
        {
            double KILO_BYTES = 1000;
            if (dual)
                KILO_BYTES = 1024;

            //http://physics.nist.gov/cuu/Units/binary.html
            if (SizeInBytes >= KILO_BYTES * KILO_BYTES * KILO_BYTES * KILO_BYTES)
            {
                return (String.Format("{0:0.00} TB", SizeInBytes / KILO_BYTES / KILO_BYTES / KILO_BYTES / KILO_BYTES));
            }
            else if (SizeInBytes >= KILO_BYTES * KILO_BYTES * KILO_BYTES)
            {
                return (String.Format("{0:0.00} GB", SizeInBytes / KILO_BYTES / KILO_BYTES / KILO_BYTES));
            }
            else if (SizeInBytes >= KILO_BYTES * KILO_BYTES)
            {
                return (String.Format("{0:0.00} MB", SizeInBytes / KILO_BYTES / KILO_BYTES));
            }
            else if (SizeInBytes >= KILO_BYTES)
            {
                return (String.Format("{0:0.00} kB", SizeInBytes / KILO_BYTES));
            }
            else if (SizeInBytes > 0)
            {
                return (String.Format("{0:0} Byte", SizeInBytes));
            }
            else
            {
                return (String.Format("0 Bytes"));
            }
        }

        public static string MainExePath
        {
            get
            {
                // The path comes from the process's main module, so it names the executable that
                // hosts the process.
                Process currentProcess = Process.GetCurrentProcess();
                return currentProcess.MainModule.FileName;
            }
        }
        public static string MainExeFileName
        {
            get
            {
                return Path.GetFileName(MainExePath);
            }
        }
        public static string MainExeVersion
        {
            get
            {
                return FileVersionInfo.GetVersionInfo(MainExePath).FileVersion;
            }
        }

        public enum WhitelabelName { PCCT2020, DuplicateFinderFree, EllemexTuneItUp };
        public static WhitelabelName CurrentWhitelabelName { get; set; } = WhitelabelName.DuplicateFinderFree;

        public static string ResourceDirectory {
            get {
                // The result always ends in a backslash, e.g. WorkingDirectory followed by
                // "\Resources\whitelabel\DuplicateFinderFree\" for the default, so a file name can
                // be appended directly.
                return WorkingDirectory + "\\Resources\\whitelabel\\" + CurrentWhitelabelName.ToString() + "\\";
            }
        }
        public static string WorkingDirectory
        {
            get
            {
                // This is the executable's folder, not Environment.CurrentDirectory, so it does
                // not depend on where the app was launched from.
                return Path.GetDirectoryName(MainExePath);
            }
        }

        public static ImageSource GetImageFromEmbeddedResource(string ImageFileName)
        {
            // Resource names are the assembly's simple name, ".Resources." and the file name, e.g.
            // an assembly named A and "logo.png" give "A.Resources.logo.png".
            Func<Assembly, string> identifier = (assembly) => assembly.GetName().Name + ".Resources." + ImageFileName;

            var ass = Assembly.GetEntryAssembly();
            var id = identifier(ass);
            // The entry assembly is tried first and the core assembly is the fallback. Only the
            // resource's info is read for the check. The stream for the image is opened lazily,
            // in the delegate below.
            if (ass.GetManifestResourceInfo(id) == null) //search in core project
            {
                ass = typeof(GlobalsCore).Assembly;
                id = identifier(ass);
            }

            // ass and id are captured, so a new stream is opened from the chosen assembly each
            // time the image source asks for data.
            return ImageSource.FromStream(() => ass.GetManifestResourceStream(id));
        }


        public static void WriteResourceNames(Assembly assembly)
        {
            // Logs every manifest resource name at debug level, which shows the exact names
            // GetImageFromEmbeddedResource has to match.
            Log.Debug("Printing resources of assembly: " + assembly.GetName().FullName);
            var resources = assembly.GetManifestResourceNames();
            foreach (var resource in resources) // will print all the resouces, do a breakpoint here if you need
            {
                Log.Debug("found resource: " + resource);
            }
        }

        public static MainPage MainPage
        {
            get
            {
                // Both casts are direct, so this throws InvalidCastException unless the current
                // application is an App whose main page is a MainPage.
                return (MainPage)((App)Application.Current).MainPage;
            }
        }

        static CommandlineArgs commandlineArgs_ = null;
        public static CommandlineArgs CommandLineArgs
        {
            get
            {
                // Parsed only on first access; later reads return the same object, so changes to
                // its fields are seen by every caller.
                if (commandlineArgs_ == null)
                {
                    commandlineArgs_ = new CommandlineArgs();
                    // Every argument is checked against every switch, names compare
                    // case-insensitively, and when a switch appears more than once the later one
                    // wins.
                    foreach (var arg in Environment.GetCommandLineArgs())
                    {
                        var SearchPathIdStr = "/" + "SearchPath";
                        if (arg.ToLower().StartsWith(SearchPathIdStr.ToLower()))
                        {
                            // The value is everything after the first "="; with no "=", IndexOf
                            // gives -1, pos becomes 0 and the whole argument, switch name
                            // included, is stored.
                            int pos = arg.IndexOf("=") + 1;
                            commandlineArgs_.SearchPath = arg.Substring(pos, arg.Length - pos);
                        }
                        var LogFilePath = "/" + "LogFilePath";
                        if (arg.ToLower().StartsWith(LogFilePath.ToLower()))
                        {
                            int pos = arg.IndexOf("=") + 1;
                            commandlineArgs_.LogFilePath = arg.Substring(pos, arg.Length - pos);
                        }
                        // Flag switches must equal the name exactly apart from case, so
                        // "/NoSplashScreen=1" does not set the flag.
                        if (arg.ToLower() == "/" + "NoSplashScreen".ToLower())
                        {
                            commandlineArgs_.NoSplashScreen = true;
                        }
                        if (arg.ToLower() == "/" + "NoFadeInAnimation".ToLower())
                        {
                            commandlineArgs_.NoFadeInAnimation = true;
                        }
                        if (arg.ToLower() == "/" + "NoCheckForUpdate".ToLower())
                        {
                            commandlineArgs_.NoCheckForUpdate = true;
                        }
                        if (arg.ToLower() == "/" + "StartedByMe".ToLower())
                        {
                            commandlineArgs_.StartedByMe = true;
                        }
                        if (arg.ToLower().StartsWith("/" + "Language".ToLower()))
                        {
                            int pos = arg.IndexOf("=") + 1;
                            commandlineArgs_.Language = arg.Substring(pos, arg.Length - pos);
                        }
                        if (arg.ToLower().StartsWith("/" + "DPIScalingFactor".ToLower()))
                        {
                            int pos = arg.IndexOf("=") + 1;
                            // TryParse uses the current culture and writes 0 on failure, so an
                            // unreadable value leaves the factor at 0.
                            Double.TryParse(arg.Substring(pos, arg.Length - pos), out commandlineArgs_.DPIScalingFactor);
                        }
                        if (arg.ToLower().StartsWith("/" + "StartPos".ToLower()))
                        {
                            int pos = arg.IndexOf("=") + 1;
                            String parms = arg.Substring(pos, arg.Length - pos);
                            // A value with no comma gives only the first part.
                            if (!parms.Contains(",")) parms += ",";
                            // Example: "/StartPos=100,200" gives 100 and 200; "/StartPos=100"
                            // becomes "100," and gives 100 and -1; any part that is not an integer
                            // also becomes -1.
                            string firstVal = parms.Substring(0, parms.IndexOf(","));
                            string secondVal = parms.Substring(parms.IndexOf(",")+1, parms.Length - (parms.IndexOf(",")+1));
                            int width = 0;
                            if (!Int32.TryParse(firstVal, out width))
                            {
                                width = -1;
                            }
                            int height = 0;
                            if (!Int32.TryParse(secondVal, out height))
                            {
                                height = -1;
                            }
                            commandlineArgs_.StartPos = new Size(width, height);
                        }
                        // Parsed the same way as StartPos and stored in StartSize.
                        if (arg.ToLower().StartsWith("/" + "StartSize".ToLower()))
                        {
                            int pos = arg.IndexOf("=") + 1;
                            String parms = arg.Substring(pos, arg.Length - pos);
                            if (!parms.Contains(",")) parms += ",";
                            string firstVal = parms.Substring(0, parms.IndexOf(","));
                            string secondVal = parms.Substring(parms.IndexOf(",")+1, parms.Length - (parms.IndexOf(",")+1));
                            int width = 0;
                            if (!Int32.TryParse(firstVal, out width))
                            {
                                width = -1;
                            }
                            int height = 0;
                            if (!Int32.TryParse(secondVal, out height))
                            {
                                height = -1;
                            }
                            commandlineArgs_.StartSize = new Size(width, height);
                        }
                    }
                }
                return commandlineArgs_;
            }
        }

        /// <summary>
        /// Static slot for update details; this class never assigns it.
        /// </summary>
        public static UpdateInfo UpdateInfo{ get; set; }

        //https://stackoverflow.com/a/37015931
        public static void DPIScaleSizes(ResourceDictionary Dictionary)
        {
            // On any other platform the dictionary is left untouched. A dictionary's own entries
            // are scaled before its merged dictionaries are visited recursively.
            if (Device.RuntimePlatform == "WPF") //only do this on desktop
            {
                DPIScaleDictionary(Dictionary);
                foreach (var dict in Dictionary.MergedDictionaries)
                {
                    DPIScaleSizes(dict);
                }
            }
        }

        //https://stackoverflow.com/a/37015931
        private static void DPIScaleDictionary(ResourceDictionary Dictionary)
        {
            // The factor is fetched from the IWPFMainWindow service on every call, not taken from
            // CommandLineArgs.DPIScalingFactor.
            double DPIScalingFactor = DependencyService.Get<IWPFMainWindow>().DPIFactor;


            // Keys are gathered into a separate list first, so no entry is rewritten while the
            // Keys collection is being enumerated.
            List<string> keysToScale = new List<string>();
            List<string> keysForSizes = new List<string>(new string[] { "fontsize", "width", "height", "cornerradius", "margin", "padding" });
            foreach (var key in Dictionary.Keys)
            {
                // Each key is tested against the size words with StringComparer_Contains; only
                // keys that pass are scaled below.
                if (keysForSizes.Contains(key, new StringComparer_Contains()))
                    keysToScale.Add(key);
            }

            List<string> keysForThickness = new List<string>(new string[] { "margin", "padding","cornerradius" });
            foreach (var key in keysToScale)
            {
                if (keysForThickness.Contains(key, new StringComparer_Contains()))
                {
                    // Thickness is a struct, so the four sides are scaled on a copy that has to be
                    // stored back into the dictionary.
                    if (Dictionary[key] is Thickness)
                    {
                        Thickness thickness  = (Thickness)Dictionary[key];
                        thickness.Left *= DPIScalingFactor;
                        thickness.Top *= DPIScalingFactor;
                        thickness.Right *= DPIScalingFactor;
                        thickness.Bottom *= DPIScalingFactor;
                        Dictionary[key] = thickness;
                    }
                    else if (Dictionary[key] is CornerRadius)
                    {
                        //Halbrahmen wird sonst zu oval
                        continue;
                    }
                }

                // Plain double entries are multiplied directly, e.g. a font size of 12 with factor
                // 1.5 becomes 18; a Thickness fails this test, so it is scaled once. Entries of
                // other types stay as they are.
                if(Dictionary[key] is double)
                    Dictionary[key] = ((double)Dictionary[key]) * DPIScalingFactor;
            }
        }
    }

    public class RuntimeSettings
    {

        /// <summary>
        /// App-wide static flag, true until some code sets it.
        /// </summary>
        public static bool ShowDuplicatesListCheckBoxMessage { get; set; } = true;
    }

}
