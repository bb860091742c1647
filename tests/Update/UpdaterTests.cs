/*
 * Tests Updater against a FolderUpdateService that serves files from a temp server folder. Each
 * test gets a fresh temp folder holding an installed version-1 client and data file, plus a server
 * folder with version 2. The constructor repoints the shared static service at that folder before
 * calling CreateUpdater, and the tests check the result becomes Updater.Instance. Dispose deletes
 * the temp folder. WaitForFile polls for the file a started client writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Privifen.Library.Security.WebService;
using Privifen.Library.Tools.Update;
using Xunit;

namespace Privifen.Tests.Update
{
	// Updater is one instance per process, so every test of it is in this class and shares the proxy.
	public class UpdaterTests : IDisposable
	{
		/// <summary>
		/// The constructor overwrites Folder, Version and Files each time, so one test's changes to
		/// them do not reach the next test.
		/// </summary>
		private static readonly FolderUpdateService service = new FolderUpdateService();
		private readonly TempFolder folder = new TempFolder();
		private readonly string clientPath;
		private readonly Updater updater;

		public UpdaterTests()
		{
			LocalEventLog.Use();
			ClientExe.HoldDisplay();
			string app = Directory.CreateDirectory(Path.Combine(folder.Path, "app")).FullName;
			string server = Directory.CreateDirectory(Path.Combine(folder.Path, "server")).FullName;
			clientPath = Path.Combine(app, "client.exe");
			ClientExe.Compile(clientPath, "1.0.0.0");
			File.WriteAllText(Path.Combine(app, "data.txt"), "old data");
			ClientExe.Compile(Path.Combine(server, "client.exe"), "2.0.0.0");
			File.WriteAllText(Path.Combine(server, "data.txt"), "new data");

			service.Folder = server;
			service.Version = "2.0.0.0";
			service.Files = new[] { "client.exe", "data.txt" };
			updater = Updater.CreateUpdater(service);
			// MainAppPath points the version check at the installed client file, whose version
			// GetLocalVersion then reports.
			updater.MainAppPath = clientPath;
		}

		public void Dispose()
		{
			folder.Dispose();
		}

		[Fact]
		public void ChecksTheServerVersionAgainstTheClientFile()
		{
			Assert.Same(updater, Updater.Instance);
			Assert.Equal("1.0.0.0", updater.GetLocalVersion());
			Assert.True(updater.CheckForUpdates());

			service.Version = "1.0.0.0";
			Assert.False(updater.CheckForUpdates());
			// InstallUpdates refuses with UpdateNotNeeded instead of reinstalling the same
			// version.
			UpdateException e = Assert.Throws<UpdateException>(() => updater.InstallUpdates());
			Assert.Same(UpdateError.UpdateNotNeeded, e.UpdateError);

			// Inside a client of the server's version, an updater with no MainAppPath needs no update.
			string library = typeof(Updater).Assembly.Location;
			// The library is copied next to the checker so the compiled program can load it from
			// its own folder.
			File.Copy(library, Path.Combine(folder.Path, Path.GetFileName(library)));
			string checker = Path.Combine(folder.Path, "checker.exe");
			ClientExe.Compile(checker, "1.0.0.0",
				"  System.IO.File.WriteAllText(System.IO.Path.Combine(folder, \"checked.txt\"), Privifen.Library.Tools.Update.Updater.CreateUpdater(new Service()).CheckForUpdates().ToString());\n",
				"class Service : Privifen.Library.Tools.Update.IUpdateServiceProxy, Privifen.Library.Tools.Update.IDownloadServiceProxy {\n" +
				"  public string Url { get; set; }\n  public string GetCurrentVersion() { return \"1.0.0.0\"; }\n" +
				"  public string[] GetUpdateFileList() { return new string[0]; }\n  public void DownloadUpdate(string request, string localFilePath) { }\n}\n",
				library);
			using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + checker + "\"") { UseShellExecute = false }))
				Assert.True(process.WaitForExit(60000));
			Assert.Equal("False", File.ReadAllText(Path.Combine(folder.Path, "checked.txt")));
		}

		[Fact]
		public void BatchDownloaderFetchesEachFileAndReportsItsStatus()
		{
			BatchDownloader downloader = new BatchDownloader(service);
			List<string> statuses = new List<string>();
			// Each status event is recorded as index/total; two files give three events, one
			// before each file and one at the end.
			downloader.DownloadStatus += (sender, e) => statuses.Add(e.CurrentFileIndex + "/" + e.TotalFilesCount);

			// sub/missing.txt does not exist in the server folder, so the second download fails.
			DownloadResults results = downloader.DownloadFiles(new[] { "data.txt", "sub/missing.txt" });

			Assert.Equal(new[] { "0/2", "1/2", "2/2" }, statuses);
			Assert.True(results[0].Successful);
			Assert.Equal("data.txt", results[0].OriginalName);
			Assert.Equal("new data", File.ReadAllText(results[0].LocalPath));
			Assert.False(results[1].Successful);
			// A failed entry keeps no local path but holds the exception that failed it.
			Assert.Null(results[1].LocalPath);
			Assert.NotNull(results[1].ErrorException);
			// A single failed file makes the whole result unsuccessful.
			Assert.False(results.Successful);
			// After CleanUp only one entry remains in the results.
			results.CleanUp();
			Assert.Single(results);

			// A file that fails every attempt fails the whole update.
			int sessions = service.StartSessionCalls;
			service.Files = new[] { "client.exe", "missing.txt" };
			UpdateException failure = Assert.Throws<UpdateException>(() => updater.InstallUpdates());
			Assert.Same(UpdateError.FileDownloadFailure, failure.UpdateError);
			Assert.Equal(sessions + 4, service.StartSessionCalls);
		}

		[Fact]
		public void InstallUpdatesRunsTheEmbeddedUpdateProgram()
		{
			string[] before = LocalEventLog.Entries();
			Process oldClient = ClientExe.Start(clientPath, true);

			updater.InstallUpdates();
			Assert.True(oldClient.WaitForExit(10000));

			string folderOfClient = Path.GetDirectoryName(clientPath);
			Assert.Equal("new data", File.ReadAllText(Path.Combine(folderOfClient, "data.txt")));
			Assert.Equal("2.0.0.0", updater.GetLocalVersion());
			string ran = WaitForFile(Path.Combine(folderOfClient, "ran.txt"));
			// The new client is handed the update program's path.
			Assert.Equal("2.0.0.0 " + Path.Combine(Path.GetTempPath(), "Privifen.UpdateProcessor.exe"), ran);
			// Only entries added since the snapshot are searched.
			Assert.Contains(LocalEventLog.Entries().Except(before), entry => entry.Contains("Automatic software update successful."));
		}

		/// <summary>
		/// Polls every 100 ms for up to 300 tries, about 30 seconds, then waits 200 ms more so the
		/// writer can finish; if the file never appears, ReadAllText throws and the test fails.
		/// </summary>
		internal static string WaitForFile(string path)
		{
			for (int i = 0; i < 300 && !File.Exists(path); i++)
				Thread.Sleep(100);
			Thread.Sleep(200);
			return File.ReadAllText(path);
		}
	}
}
