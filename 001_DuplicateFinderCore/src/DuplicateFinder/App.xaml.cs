/*
 * Starts the application and picks its first screen from the command line: a search path starts a
 * duplicate search, pending update info shows the update page, and otherwise the start view
 * appears. On WPF a search needs administrator rights. A non-admin instance therefore relaunches
 * itself elevated, passing the search path and its own window geometry, and hides while the
 * elevated copy runs. It then restores itself or closes, depending on that copy's exit code.
 * Closing is requested through the event aggregator and ends in Environment.Exit.
 */
using DuplicateFinder.Core;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder
{
	public partial class App : Application
	{
		/// <summary>
		/// Holds the exit code between RequestCloseProgram and the animation callback, because the
		/// callback only receives sender and event args.
		/// </summary>
		private static int _exitCode = 0;

		public App ()
		{
			InitializeComponent ();
			EventAggregator.RequestCloseProgram += RequestCloseProgram;
			MainPage = new MainPage ();

			CommandlineArgs commandLineArgs = GlobalsCore.CommandLineArgs;
			// The order sets priority: a search path beats an available update, which beats the
			// start view, and each branch returns so only one screen is chosen.
			if ( !string.IsNullOrEmpty(commandLineArgs.SearchPath) ) {
				Log.Trace ("Commandline argument /searchpath given - starting search at: " + commandLineArgs.SearchPath );
				this.StartDuplicateSearch (commandLineArgs.SearchPath);
				return;
			}

			if ( GlobalsCore.UpdateInfo != null ) {
				Log.Trace("Update found, showing Updateview" );
				GlobalsCore.MainPage.ShowUpdatePage ( GlobalsCore.UpdateInfo );
				return;
			}
			GlobalsCore.MainPage.ShowStartView ( this );
		}

		private void RequestCloseProgram (object sender, int exitCode)
		{
			if ( Device.RuntimePlatform == "WPF" ) {  
				// An instance relaunched with /StartedByMe exits at once, without the animation,
				// so the waiting parent gets its exit code right away.
				if ( GlobalsCore.CommandLineArgs.StartedByMe == true ) {
                    Environment.Exit(exitCode);
                }
				else  {
					// Otherwise the exit is deferred to CloseAnimation_Completed, which reads the
					// code stored in _exitCode.
					var mainWindow = DependencyService.Get<IWPFMainWindow> ();
					mainWindow.RunCloseAnimation (CloseAnimation_Completed);
					_exitCode = exitCode;
				}
			} else {
				Environment.Exit(exitCode);
			}
		}

		private static void CloseAnimation_Completed(object sender, EventArgs e)
		{
			Environment.Exit(_exitCode);
		}

		protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}


		public async void StartDuplicateSearch ( string searchPath )
		{
			if ( Device.RuntimePlatform == "WPF" ) {  
				IWPFProcess process = DependencyService.Get<IWPFProcess> ();
	
				// An admin process searches in place: it shows the progress view, then requests
				// the file list without awaiting it.
				if ( process.IsAdmin == true ) {
					GlobalsCore.MainPage.ShowProgressView ();
					ModelManager.FileSystemHelper?.GetFileListAsync(searchPath);

				} else {
					IWPFMainWindow window = DependencyService.Get<IWPFMainWindow> ();
					// Example: searchPath C:\Data\ yields /SearchPath="C:\Data". The trailing
					// backslash is trimmed because a backslash just before the closing quote would
					// escape it in Windows command-line parsing.
					var args = "";

					args += " /NoSplashScreen";
					args += " /StartedByMe";
					args += " /SearchPath=" + "\"" + searchPath.TrimEnd('\\') + "\"";
					args += " /StartPos=" + window.Position.Width + "," + window.Position.Height;
					args += " /StartSize=" + window.Size.Width + "," + window.Size.Height;
					args += " /NoCheckForUpdate";

					var dPIScalingFactor = GlobalsCore.CommandLineArgs.DPIScalingFactor;
					// The scaling factor is passed only when positive; otherwise the argument is
					// omitted.
					if ( dPIScalingFactor > 0.0 ) {
						args += " /DPIScalingFactor=" + dPIScalingFactor;
					}

					var p = process.Elevate (args);
					// When Elevate returns null, no child was started and this window stays as it
					// is.
					if ( p != null ) {
						window.HideTaskbarIcon ();

						// Runs off the UI thread. It polls until the elevated process has a main
						// window or has ended, then waits 1.5 s more before this window is hidden.
						await Task.Factory.StartNew ( () => {
							while ( p.MainWindowHandle == IntPtr.Zero && !p.HasExited ) {
								Thread.Sleep(100);
							}
							Thread.Sleep(1500);
						} );

						window.ShowTaskbarIcon ();
						window.SetWindowState ( WPFWindowState.Minimized );  //ohne diesen umweg kommt das fenster in den vordergrund, nicht trivial zu lösen, da sofort nach show in den vordergrund geht
						window.HideTaskbarIcon ();

						// Waits on a worker thread until the elevated copy exits, keeping the UI
						// thread free.
						await Task.Factory.StartNew ( () => {
							p?.WaitForExit ();
						} );

						// The child exits with ExternalCleaned when its ShowStartView is reached
						// from outside App, and this window then reappears. Any other exit code
						// closes this instance with 0.
						if ( p.ExitCode == (int)IdleViewType.ExternalCleaned ) {
							window.ShowTaskbarIcon ();
							window.SetWindowState ( WPFWindowState.Normal );
							window.Activate ();
						} else {
							EventAggregator.Invoke_RequestCloseProgram(this, 0);
						}
					}
				}
			} else {
				// Non-WPF platforms have no elevation step and search directly.
				GlobalsCore.MainPage.ShowProgressView ();
				ModelManager.FileSystemHelper?.GetFileListAsync(searchPath);
			}
		}
	}
}
