/*
 * Loads native check plug-ins from a folder under the current working directory, wraps each one,
 * and lets the rest of the program run and query them. ExternalCheckModuleManager.Init scans that
 * folder for DLLs and keeps each ExternalCheckModule whose Init produced a native instance. It
 * skips loading altogether when one of the listed uninstall registry entries points at an
 * uninstaller file that exists. Every call on a module looks up a named export of its library,
 * turns it into a stdcall delegate and passes the instance pointer, so a module's Init must
 * succeed before any other call returns data. Checks run on thread-pool tasks, which the manager
 * records with cancellation sources for IsRunning, IsCanceled and Cancel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.Core.IoC;
using Microsoft.Win32;

namespace DuplicateFinder.WPF.IoC
{
    /// <summary>
    /// Owns one loaded library handle and the instance pointer that its CreateInstanceOfModule
    /// export returned. Both stay zero until Init succeeds, and while either is zero every public
    /// call does nothing or returns an empty string.
    /// </summary>
    public class ExternalCheckModule : IExternalCheckModule
    {
        /// <summary>
        /// Handle returned by LoadLibrary; in the code here it is released only by the finalizer.
        /// </summary>
        IntPtr _hDll = IntPtr.Zero;

        public IntPtr ModuleInstance { get; private set; } = IntPtr.Zero;

        /// <summary>
        /// Returns true only when the library loaded, its CreateInstanceOfModule export exists, and
        /// that export returned a non-zero pointer. If the library loads but no instance comes
        /// back, the handle stays loaded until finalization.
        /// </summary>
        public bool Init(string ModulePath)
        {
            _hDll = NativeMethods.LoadLibrary(ModulePath);
            if (_hDll != IntPtr.Zero)
            {
                ModuleInstance = CreateInstanceOfModule();
            }
            return ModuleInstance != IntPtr.Zero;
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected. The instance goes to the
        /// library's DestroyInstanceOfModule before FreeLibrary, because that export's code lives
        /// in the library and cannot be called once the library is unloaded.
        /// </summary>
        ~ExternalCheckModule()
        {
            if (_hDll != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "DestroyInstanceOfModule");
                if (pProc != IntPtr.Zero && ModuleInstance != IntPtr.Zero)
                {
                    DestroyInstanceOfModuleDelegate del = (DestroyInstanceOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(DestroyInstanceOfModuleDelegate));
                    del(ModuleInstance);
                }
                NativeMethods.FreeLibrary(_hDll);
            }
            ModuleInstance = IntPtr.Zero;
        }

        #region Delegates

        /// <summary>
        /// Each delegate mirrors one export's signature, and the stdcall convention must match the
        /// native side or the stack is unbalanced after each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void DestroyInstanceOfModuleDelegate(IntPtr IModule);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr CreateInstanceOfModuleDelegate();

        /// <summary>
        /// Looks up CreateInstanceOfModule and calls it with no arguments. It returns zero when the
        /// library is not loaded or the export is missing, and Init then reports failure.
        /// </summary>
        IntPtr CreateInstanceOfModule()
        {
            IntPtr instPtr = IntPtr.Zero;

            if (_hDll != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "CreateInstanceOfModule");
                if (pProc != IntPtr.Zero)
                {
                    CreateInstanceOfModuleDelegate del = (CreateInstanceOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(CreateInstanceOfModuleDelegate));
                    instPtr = del();
                }
            }
            return instPtr;
        }

        /// <summary>
        /// ExecuteCheck passes only the instance pointer, so the native side receives the defaults:
        /// an empty target, buffer size 0 and parameter -1.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void ExecuteCheckOfModuleDelegate(IntPtr ICheckModule, string CheckTarget="", int CheckTargetBufferSize=0, int CheckParam=-1);

        /// <summary>
        /// Runs the export synchronously on the calling thread; the manager wraps this call in a
        /// task. Nothing is returned, so outcomes are read afterwards through the result getters.
        /// </summary>
        public void ExecuteCheck()
        {
            if (_hDll != IntPtr.Zero && ModuleInstance != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "ExecuteCheckOfModule");
                if (pProc != IntPtr.Zero)
                {
                    ExecuteCheckOfModuleDelegate del = (ExecuteCheckOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ExecuteCheckOfModuleDelegate));
                    del(ModuleInstance);
                }
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Int32 GetIdentifierOfModuleDelegate(IntPtr IModule, IntPtr idBuffer, Int32 idBufferSize);

        /// <summary>
        /// The manager's Init calls this for its log line right after a module loads.
        /// </summary>
        public string GetIdentifierOfModule()
        {
            string tmp = "";

            if (_hDll != IntPtr.Zero && ModuleInstance != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "GetIdentifierOfModule");
                if (pProc != IntPtr.Zero)
                {
                    GetIdentifierOfModuleDelegate del = (GetIdentifierOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(GetIdentifierOfModuleDelegate));

                    // Two-call exchange: the first call, with a null buffer and size 0, asks for
                    // the needed length in chars, and the second fills a buffer of that length.
                    // For example, a reported size of 6 for a five-letter identifier plus
                    // terminator gives a 6-char buffer, and TrimEnd then drops the trailing NUL.
                    var bufferSize = del(ModuleInstance, IntPtr.Zero, 0);
                    var buffer = new char[bufferSize];
                    // The array is pinned so the garbage collector cannot move it while native
                    // code writes through the raw pointer. The pin is released only after the
                    // chars are copied into a string.
                    var pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    IntPtr pointer = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);
                    del(ModuleInstance, pointer, bufferSize);
                    tmp = new string(buffer).TrimEnd('\0');
                    pinnedArray.Free();
                }
            }
            return tmp;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Int32 GetTitleOfModuleDelegate(IntPtr IModule, IntPtr titleBuffer, Int32 titleBufferSize);

        /// <summary>
        /// Uses the same size-then-fill exchange as GetIdentifierOfModule, against the
        /// GetTitleOfModule export.
        /// </summary>
        public string GetTitleOfModule()
        {
            string tmp = "";

            if (_hDll != IntPtr.Zero && ModuleInstance != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "GetTitleOfModule");
                if (pProc != IntPtr.Zero)
                {
                    GetTitleOfModuleDelegate del = (GetTitleOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(GetTitleOfModuleDelegate));

                    var bufferSize = del(ModuleInstance, IntPtr.Zero, 0);
                    var buffer = new char[bufferSize];
                    var pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    IntPtr pointer = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);
                    del(ModuleInstance, pointer, bufferSize);
                    tmp = new string(buffer).TrimEnd('\0');
                    pinnedArray.Free();
                }
            }
            return tmp;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Int32 GetResultTextOfModuleDelegate(IntPtr IResultModule, IntPtr resultTextBuffer, Int32 bufferSize);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Int32 GetResultDetailsOfModuleDelegate(IntPtr IResultModule, IntPtr buffer, Int32 bufferSize);

        /// <summary>
        /// Uses the same size-then-fill exchange, against the GetResultTextOfModule export.
        /// </summary>
        public string GetResultTextOfModule()
        {
            string tmp = "";

            if (_hDll != IntPtr.Zero && ModuleInstance != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "GetResultTextOfModule");
                if (pProc != IntPtr.Zero)
                {
                    GetResultTextOfModuleDelegate del = (GetResultTextOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(GetResultTextOfModuleDelegate));

                    var bufferSize = del(ModuleInstance, IntPtr.Zero, 0);
                    var buffer = new char[bufferSize];
                    var pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    IntPtr pointer = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);
                    del(ModuleInstance, pointer, bufferSize);
                    tmp = new string(buffer).TrimEnd('\0');
                    pinnedArray.Free();
                }
            }
            return tmp;
        }

        /// <summary>
        /// Returns the raw '#'-separated text that the manager's GetResultDetailsOfModule splits
        /// into numeric fields.
        /// </summary>
        public string GetResultDetails()
        {
            string tmp = "";

            if (_hDll != IntPtr.Zero && ModuleInstance != IntPtr.Zero)
            {
                IntPtr pProc = NativeMethods.GetProcAddress(_hDll, "GetResultDetailsOfModule");
                if (pProc != IntPtr.Zero)
                {
                    GetResultDetailsOfModuleDelegate del = (GetResultDetailsOfModuleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(GetResultDetailsOfModuleDelegate));

                    var bufferSize = del(ModuleInstance, IntPtr.Zero, 0);
                    var buffer = new char[bufferSize];
                    var pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    IntPtr pointer = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, 0);
                    del(ModuleInstance, pointer, bufferSize);
                    tmp = new string(buffer).TrimEnd('\0');
                    pinnedArray.Free();
                }
            }
            return tmp;
        }
        #endregion Delegates
    }

    /// <summary>
    /// Holds the loaded modules in a list and the check tasks in a concurrent dictionary, because
    /// thread-pool tasks add entries to that dictionary.
    /// </summary>
    public class ExternalCheckModuleManager : IExternalCheckModuleManager, IMyAsyncHelper
    {
        #region Fields
        /// <summary>
        /// This relative folder is appended to the current working directory, not to the
        /// executable's folder, so the launch directory decides which modules are found.
        /// </summary>
        private const string CheckModuleDir = @"ExternalCheckModules\";
        /// <summary>
        /// Maps each check task to a cancellation source. ExecuteCheck adds entries, and IsRunning,
        /// IsCanceled and Cancel read them.
        /// </summary>
        private ConcurrentDictionary<Task, System.Threading.CancellationTokenSource> tasks_ = new ConcurrentDictionary<Task, System.Threading.CancellationTokenSource>();

        private List<IExternalCheckModule> _externalCheckModules = new List<IExternalCheckModule>();
        #endregion

        #region Properties (2)

        /// <summary>
        /// True while any recorded task has not completed. A task appears here only after
        /// ExecuteCheck's registration task has added it.
        /// </summary>
        public bool IsRunning => tasks_.Where(pair => !pair.Key.IsCompleted).Select(pair => pair.Key).ToList().Count > 0;

        /// <summary>
        /// True if any recorded task ended in the Canceled state.
        /// </summary>
        public bool IsCanceled => tasks_.Where(pair => pair.Key.IsCanceled).Select(pair => pair.Key).ToList().Count > 0;
        #endregion Properties

        #region Methods
        // Public Methods
        public bool Init()
        {
            // When a listed product's uninstaller is found, nothing is loaded, and the return
            // value then depends only on modules already in the list.
            if (!IsPowerSuiteProductInstalled())
            {
                var dirOfModules = Directory.GetCurrentDirectory() + "\\" + CheckModuleDir;

                if (Directory.Exists(dirOfModules))
                {
                    // Only *.dll files directly in the folder are scanned. Each becomes a separate
                    // ExternalCheckModule, and a failure is logged and skipped so one bad file
                    // does not stop the rest.
                    List<string> listOfFiles = Directory.GetFiles(dirOfModules, "*.dll").ToList();

                    Log.Info($"ExternalCheckModules (Win): {listOfFiles.Count} external modules found. Try to load them");

                    foreach (var item in listOfFiles)
                    {
                        var module = new ExternalCheckModule();
                        if (module.Init(item))
                        {
                            Log.Info($"ExternalCheckModules (Win): {module.GetIdentifierOfModule()} loaded");
                            _externalCheckModules.Add(module);
                        }
                        else
                        {
                            Log.Info($"ExternalCheckModules (Win): Loading failed of {item}");
                        }
                    }
                }
            }
            else
            {
                Log.Info($"ExternalCheckModules (Win): Other product is installed. External modules not loaded.");
            }
            // The result reflects the whole list, so it is true whenever any module is held.
            return _externalCheckModules.Count > 0;
        }

        public void Deinit()
        {
            // Swaps in a new empty list rather than clearing the old one, so a list returned
            // earlier by GetLoadedCheckModules still holds its modules. Their native instances are
            // released only when those objects are finalized.
            _externalCheckModules = new List<IExternalCheckModule>();
        }

        public List<IExternalCheckModule> GetLoadedCheckModules()
        {
            // Returns the live list, not a copy, so callers see later additions made by Init.
            return _externalCheckModules;
        }

        /// <summary>
        /// Returns null for a null module. The check runs on a thread-pool task, and a second task
        /// keeps calling TryAdd until that task is recorded with a fresh cancellation source. The
        /// record may therefore appear slightly after the task is returned. A module that is not an
        /// ExternalCheckModule yields a task that finishes without doing anything.
        /// </summary>
        public Task ExecuteCheck(IExternalCheckModule Module)
        {
            if (Module != null)
            {
                var task = Task.Factory.StartNew(() =>
                {
                    (Module as ExternalCheckModule)?.ExecuteCheck();
                });
                Task.Factory.StartNew(() =>
                {
                    bool ret = false;
                    while (!ret)
                    {
                        ret = tasks_.TryAdd(task, new System.Threading.CancellationTokenSource());
                    }
                });
                return task;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// These getters return null when the module is not an ExternalCheckModule, and an empty
        /// string when it is one but has no instance or lacks the export.
        /// </summary>
        public string GetIdentifierOfModule(IExternalCheckModule Module)
        {
            return (Module as ExternalCheckModule)?.GetIdentifierOfModule();
        }

        public string GetTitleOfModule(IExternalCheckModule Module)
        {
            return (Module as ExternalCheckModule)?.GetTitleOfModule();
        }

        public string GetResultTextOfModule(IExternalCheckModule Module)
        {
            return (Module as ExternalCheckModule)?.GetResultTextOfModule();
        }

        public ResultDetails GetResultDetailsOfModule(IExternalCheckModule Module)
        {
            ResultDetails result = null;
            var details = (Module as ExternalCheckModule)?.GetResultDetails();
            var infos = details.Split('#');
            // The details text must hold exactly eight '#'-separated fields, otherwise null is
            // returned. For "1500#2048#4096#3#1#0#2#0" the fields fill, in order, boot time 1500,
            // disk space 2048, RAM 4096, privacy 3, stability 1, updates 0, others 2 and mobile
            // space 0. A field that fails to parse leaves its member at 0.
            if (infos.Count() == 8)
            {
                result = new ResultDetails();
                uint.TryParse(infos[0], out result.BootTimeInMS);
                ulong.TryParse(infos[1], out result.DiskSpaceInByte);
                ulong.TryParse(infos[2], out result.RamSpaceInByte);
                uint.TryParse(infos[3], out result.PrivacyCount);
                uint.TryParse(infos[4], out result.StabilityCount);
                uint.TryParse(infos[5], out result.UpdatesCount);
                uint.TryParse(infos[6], out result.OthersCount);
                ulong.TryParse(infos[7], out result.MobileDevSpace);
            }
            return result;
        }

        /// <summary>
        /// Signals the cancellation source of each recorded task that has not completed; sources of
        /// completed tasks are left untouched.
        /// </summary>
        public void Cancel()
        {
            foreach (var pair in tasks_)
            {
                if (!pair.Key.IsCompleted)
                {
                    pair.Value.Cancel();
                }
            }
        }

        // Private Methods

        private bool IsPowerSuiteProductInstalled()
        {
            var result = false;

            // Reads the 32-bit uninstall view of HKLM, without write access. Where that view does
            // not exist, as on 32-bit Windows, the key is null and no product is found.
            var myRegistry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", false);

            // Uninstall key names are checked in order, and the first one whose uninstaller file
            // exists ends the search.
            var Products = new string[] { "zallevio POWER SUITE_is1",
                                          "zallevio POWER SUITE PROTECT2_is1",
                                          "PC Check Tuning 2015_is1",
                                          "PC Check Tuning 2016_is1",
                                          "PC Check Tuning 2017_is1",
                                          "PC Check Tuning 2018_is1",
                                          "PC Check Tuning 2019_is1",
                                          "PC Check Tuning 2020_is1",
                                          "Ellemex_tuneitup_is1",
                                          "Quatetec Tuning Pro_is1",
                                          "Quatetec Tuning Pro CBE_is1",
                                          "Quatetec Tuning Chip Edition_is1",
                                          "jalvibex POWER SUITE PROTECT_is1",
                                          "VelteVel_is1"
            };

            foreach (var productkey in Products)
            {
                var key = myRegistry?.OpenSubKey(productkey);
                if (key != null)
                {
                    // A missing UninstallString falls back to an empty path, which File.Exists
                    // rejects. Surrounding quotes are trimmed because a quoted path would not
                    // match an existing file.
                    string pvInstallUninstallString = ((string)key.GetValue("UninstallString", string.Empty)).Trim('\"');

                    key.Close();

                    // The key alone is not enough: the product counts as installed only if its
                    // uninstaller file still exists on disk.
                    if (System.IO.File.Exists(pvInstallUninstallString))
                    {
                        result = true;
                        break;
                    }
                }
            }
            myRegistry?.Close();
            return result;
        }
        #endregion Methods
    }
}
