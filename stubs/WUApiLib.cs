// Stand-in for the Windows Update Agent (COM type library WUApiLib), which is part of Windows and
// can't be had on Linux. It holds only the types and members that DebugWindow and UpdateWindow
// call. A machine without Windows Update has no pending updates, so Search finds none; the
// downloader has nothing to fetch, and the installer runs the callbacks over the updates it is
// given and never asks for a reboot.
// Visual Studio's MSBuild references the real library instead (see cLauncher.csproj).
using System.Collections;
using System.Collections.Generic;

namespace WUApiLib {
	public interface IUpdate {
		bool EulaAccepted { get; }
		void AcceptEula();
		string Title { get; }
		bool IsDownloaded { get; }
		bool IsInstalled { get; }
		string[] KBArticleIDs { get; }
	}

	public class UpdateCollection : IEnumerable {
		private readonly List<IUpdate> updates = new List<IUpdate>();

		public int Add(IUpdate update) {
			updates.Add(update);
			return updates.Count - 1;
		}

		public int Count { get { return updates.Count; } }
		public IUpdate this[int index] { get { return updates[index]; } }
		public IEnumerator GetEnumerator() { return updates.GetEnumerator(); }
	}

	public interface ISearchResult { UpdateCollection Updates { get; } }

	public interface IUpdateSearcher {
		bool Online { get; set; }
		ISearchResult Search(string criteria);
	}

	public interface IInstallationJob { UpdateCollection Updates { get; } }
	public interface IInstallationResult { bool RebootRequired { get; } }

	public interface IInstallationProgress { int CurrentUpdateIndex { get; } }
	public interface IInstallationProgressChangedCallbackArgs { IInstallationProgress Progress { get; } }
	public interface IInstallationProgressChangedCallback {
		void Invoke(IInstallationJob installationJob, IInstallationProgressChangedCallbackArgs callbackArgs);
	}

	public interface IInstallationCompletedCallbackArgs { }
	public interface IInstallationCompletedCallback {
		void Invoke(IInstallationJob installationJob, IInstallationCompletedCallbackArgs callbackArgs);
	}

	public interface IUpdateInstaller {
		string ClientApplicationID { get; set; }
		UpdateCollection Updates { get; set; }
		IInstallationJob BeginInstall(object onProgressChanged, object onCompleted, object state);
		IInstallationResult EndInstall(IInstallationJob value);
	}

	public interface IUpdateDownloader {
		UpdateCollection Updates { get; set; }
		void Download();
	}

	public class UpdateSession {
		public IUpdateSearcher CreateUpdateSearcher() { return new UpdateSearcher(); }
		public IUpdateDownloader CreateUpdateDownloader() { return new UpdateDownloader(); }
		public IUpdateInstaller CreateUpdateInstaller() { return new UpdateInstaller(); }
	}

	public class UpdateInstaller : IUpdateInstaller {
		public string ClientApplicationID { get; set; }
		public bool ForceQuiet { get; set; }
		public UpdateCollection Updates { get; set; }

		public IInstallationResult Install() { return new InstallationResult(); }

		// Reports each update in order, then completion, and hands back the finished job.
		public IInstallationJob BeginInstall(object onProgressChanged, object onCompleted, object state) {
			InstallationJob job = new InstallationJob(Updates);
			for (int i = 0; i < Updates.Count; i++) {
				((IInstallationProgressChangedCallback)onProgressChanged).Invoke(job, new ProgressArgs(i));
			}
			((IInstallationCompletedCallback)onCompleted).Invoke(job, new CompletedArgs());
			return job;
		}

		public IInstallationResult EndInstall(IInstallationJob value) { return new InstallationResult(); }
	}

	class UpdateSearcher : IUpdateSearcher {
		public bool Online { get; set; }
		public ISearchResult Search(string criteria) { return new SearchResult(); }
	}

	class UpdateDownloader : IUpdateDownloader {
		public UpdateCollection Updates { get; set; }
		public void Download() { }
	}

	class SearchResult : ISearchResult {
		public UpdateCollection Updates { get; } = new UpdateCollection();
	}

	class InstallationJob : IInstallationJob {
		public InstallationJob(UpdateCollection updates) { Updates = updates; }
		public UpdateCollection Updates { get; }
	}

	class InstallationResult : IInstallationResult {
		public bool RebootRequired { get { return false; } }
	}

	class ProgressArgs : IInstallationProgressChangedCallbackArgs, IInstallationProgress {
		public ProgressArgs(int index) { CurrentUpdateIndex = index; }
		public IInstallationProgress Progress { get { return this; } }
		public int CurrentUpdateIndex { get; }
	}

	class CompletedArgs : IInstallationCompletedCallbackArgs { }
}
