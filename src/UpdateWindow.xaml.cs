/*
 * Searches Windows Update for uninstalled updates, downloads them, and installs them
 * asynchronously. Progress goes to this window's progress bar and to the main window's debug log.
 * Update blocks its calling thread on a manual-reset handle until the completion callback sets it,
 * and only then calls EndInstall. The callback objects reach the UI only through the application's
 * Dispatcher. While a main window exists, closing this window hides both it and the asset window
 * instead.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Threading;
using System.Windows;
using WUApiLib;

namespace cLauncher {
	public partial class UpdateWindow : Window {
		public UpdateWindow() { InitializeComponent(); }

		public class State { }

		/// <summary>
		/// Installer callback, called on the installer's thread; sets the progress bar from the update's index.
		/// </summary>
		public class OnProgressChange : IInstallationProgressChangedCallback {
			/// <summary>
			/// Incremented on each progress report, and logged as whether the report count matches
			/// the update index, so the first call logs true when the index is 0.
			/// </summary>
			int Counter = 0;
			private EventWaitHandle eventWait;
			
			public OnProgressChange(EventWaitHandle handle) { eventWait = handle; }

			public void Invoke(IInstallationJob installationJob, IInstallationProgressChangedCallbackArgs callbackArgs) {
				int index = callbackArgs.Progress.CurrentUpdateIndex;
				Thread.Sleep(500);
				// The index comes from the job's progress, so it selects the update being
				// installed now, and only its first KB article ID is logged.
				string title = installationJob.Updates[index].Title;
				string kbID = installationJob.Updates[index].KBArticleIDs[0];
				Application.Current.Dispatcher.Invoke(() => {
					((MainWindow)Application.Current.MainWindow).writeDebugUpdate($"Index: {index,2} - ID: {kbID} --- Args {callbackArgs.Progress.CurrentUpdateIndex} - Control:{(Counter++ == index)}");
					((MainWindow)Application.Current.MainWindow).updateWindow.pbWindowsUpdate.Value = index + 1;
				});
			}
		}

		public class OnComplete : IInstallationCompletedCallback {
			private EventWaitHandle eventWait;

			public OnComplete(EventWaitHandle handle) { eventWait = handle; }
			public void Invoke(IInstallationJob installationJob, IInstallationCompletedCallbackArgs callbackArgs) {
				// Setting the handle releases the WaitOne in Update, which then calls EndInstall.
				eventWait.Set();
				Application.Current.Dispatcher.Invoke(() => ((MainWindow)Application.Current.MainWindow).writeDebugUpdate("In End"));
			}
		}

		// Runs on its own thread: the window, and Application.MainWindow too, is only reached through the Dispatcher.
		public void Update() {
			// Manual reset keeps the handle signalled once set, so WaitOne still returns if
			// completion fires before it is reached.
			EventWaitHandle InstallHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
			OnProgressChange InstallProgressChanged = new OnProgressChange(InstallHandle);
			OnComplete InstallComplete = new OnComplete(InstallHandle);
			State InstallState = new State();

			UpdateSession updSession;
			IUpdateSearcher updSearcher;
			IUpdateInstaller updinstaller;
			IInstallationJob job;
			updSession = new UpdateSession();
			updSearcher = updSession.CreateUpdateSearcher();
			updSearcher.Online = true;

			ISearchResult result = updSearcher.Search("IsInstalled=0");
			Dispatcher.Invoke(() => ((MainWindow)Application.Current.MainWindow).writeDebugUpdate("Search complete"));

			// One unit per found update; each progress callback sets Value from the update's index.
			Dispatcher.Invoke(() => {
				pbWindowsUpdate.Maximum = result.Updates.Count;
				pbWindowsUpdate.Minimum = 0;
			});

			updinstaller = updSession.CreateUpdateInstaller();
			updinstaller.ClientApplicationID = "TEST"; 
			updinstaller.Updates = new UpdateCollection();

			foreach (IUpdate update in result.Updates) {
				// Add returns the new item's index, which is logged with the KB ID.
				int count = updinstaller.Updates.Add(update);
				Dispatcher.Invoke(() => ((MainWindow)Application.Current.MainWindow).writeDebugUpdate($"{count,2} - Adding: {update.KBArticleIDs[0]}"));
			}

			// BeginInstall throws on an empty collection: nothing to do when the search found none.
			if (updinstaller.Updates.Count == 0) {
				InstallHandle.Close();
				return;
			}

			// Only downloaded updates can be installed.
			IUpdateDownloader downloader = updSession.CreateUpdateDownloader();
			downloader.Updates = updinstaller.Updates;
			downloader.Download();

			job = updinstaller.BeginInstall(InstallProgressChanged, InstallComplete, InstallState);
			InstallHandle.WaitOne();

			updinstaller.EndInstall(job);
			InstallHandle.Close();
		}

		private void DataWindow_Closing(object sender, CancelEventArgs e) {
			if (Application.Current.MainWindow != null) {
				e.Cancel = true;
				((MainWindow)Application.Current.MainWindow).assetWindow.Hide();
				Hide();
				((MainWindow)Application.Current.MainWindow).Focus();
			}
		}
	}
}
