/*
 * Reports whether the process runs with administrator rights, and relaunches the program through
 * the shell's elevation prompt.
 */
using DuplicateFinder.Core.IoC;
using System;
using System.Security.Permissions;

namespace DuplicateFinder.WPF.IoC
{
    public class WPFProcess : IWPFProcess
    {
        /// <summary>
        /// Static, so the role check runs at most once per process, and the result is shared by
        /// every WPFProcess instance.
        /// </summary>
        static System.Nullable<bool> _isAdmin;
        public bool IsAdmin
        {
            get
            {
                if (_isAdmin == null)
                {
                    AppDomain currentDomain = AppDomain.CurrentDomain;
                    // The domain's principal policy is set to Windows principals before a
                    // principal is built for the current identity.
                    currentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                    var principal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
                    _isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
                }
                return (bool)_isAdmin;
            }
            set
            {
                // The value comes only from the process token, so any assignment is rejected.
                throw new NotSupportedException();
            }
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        public System.Diagnostics.Process Elevate(string CommandLineArgs)
        {
            var proc = System.Diagnostics.Process.GetCurrentProcess();

            var elevatedProcess = new System.Diagnostics.Process();
            elevatedProcess.StartInfo = proc.StartInfo;
            // Arguments are appended with no separator, so CommandLineArgs needs its own leading
            // space when the start info already holds arguments.
            elevatedProcess.StartInfo.Arguments += CommandLineArgs;
            elevatedProcess.StartInfo.FileName = proc.MainModule.FileName;
            elevatedProcess.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(proc.MainModule.FileName);
            // The runas verb takes effect only when the shell launches the process, which requires
            // UseShellExecute.
            elevatedProcess.StartInfo.UseShellExecute = true;
            elevatedProcess.StartInfo.Verb = "runas";

            // Returns null if Start reports that no process started or the user declines the
            // prompt. Any other Win32 error propagates to the caller.
            try
            {
                if (!elevatedProcess.Start())
                {
                    return null;
                }
            }
            catch(System.ComponentModel.Win32Exception ex)
            {
                // Cancelled without UAC approval.
                if (ex.NativeErrorCode == 1223)
                {
                    return null;
                }
                throw;
            }
            return elevatedProcess;
        }
    }
}
