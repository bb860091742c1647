/*
 * Tests the standalone update program by starting it under mono with an installed client path and
 * a serialized download-results file. It then checks the application folder, the file the started
 * client writes, and the event log entries added during the run. Prepare builds a version-1 client
 * and data file next to the downloaded version-2 files. Run snapshots the local event log, starts
 * the program, waits up to a minute and returns only the new entries. The success test starts the
 * old client first; the rollback test leaves the second download absent so putting it in place
 * fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Privifen.Library.Security.WebService;
using Privifen.Library.Tools.Update;
using Xunit;

namespace Privifen.Tests.Update
{
	public class UpdateProcessorTests
	{
		/// <summary>
		/// The update program is expected beside the test assembly, and the success test expects
		/// the new client to be handed this same path.
		/// </summary>
		internal static readonly string ExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateProcessor.exe");

		/// <summary>Starts the update program as the README says and returns the event log entries it wrote.</summary>
		private static string[] Run(params string[] args)
		{
			LocalEventLog.Use();
			ClientExe.HoldDisplay();
			// The snapshot is taken before the start so that Except leaves only this run's
			// entries; Except is a set difference, so an entry identical to an earlier one is not
			// returned.
			string[] before = LocalEventLog.Entries();
			// Each argument is wrapped in double quotes so a temp path containing spaces stays a
			// single argument.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + ExePath + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			// The process is created directly from mono rather than through the shell.
			start.UseShellExecute = false;
			using (Process process = Process.Start(start))
			{
				// WaitForExit returns false after 60 seconds if the program is still running,
				// which fails the test; the process is not stopped here.
				Assert.True(process.WaitForExit(60000));
			}
			return LocalEventLog.Entries().Except(before).ToArray();
		}

		[Fact]
		public void WrongArgumentCountEndsAtOnceWithInvalidCommandArguments()
		{
			// One argument instead of the two that Prepare supplies, the client path and the
			// results file.
			string[] entries = Run("only-one");
			Assert.Contains(entries, entry => entry.Contains(UpdateError.InvalidCommandArguments.ToString()));
		}

		/// <summary>An installed client of version 1 with a data file, and the downloads of version 2.</summary>
		private static string[] Prepare(TempFolder folder, string dataDownload)
		{
			string app = Directory.CreateDirectory(Path.Combine(folder.Path, "app")).FullName;
			string client = Path.Combine(app, "client.exe");
			ClientExe.Compile(client, "1.0.0.0");
			File.WriteAllText(Path.Combine(app, "data.txt"), "old data");
			// The new client is compiled under a download temp name; only OriginalName in the
			// results tells the program where it belongs.
			string newClient = folder.File("download1.vtmp");
			ClientExe.Compile(newClient, "2.0.0.0");
			// With null, download2.vtmp is never written although the results still mark it
			// successful, which is how the rollback test makes the copy fail.
			if (dataDownload != null)
				File.WriteAllText(dataDownload, "new data");

			// The results are written as XML with XmlSerializer, so the program must read the same
			// DownloadResults shape back.
			DownloadResults results = new DownloadResults(new[] {
				new FileDownloadStatus { Successful = true, LocalPath = newClient, OriginalName = "client.exe" },
				new FileDownloadStatus { Successful = true, LocalPath = folder.File("download2.vtmp"), OriginalName = "data.txt" } });
			string resultsFile = folder.File("results.xml");
			using (FileStream stream = File.Create(resultsFile))
				new XmlSerializer(typeof(DownloadResults)).Serialize(stream, results);
			// Argument order is installed client path, then results file.
			return new[] { client, resultsFile };
		}

		[Fact]
		public void ReplacesTheFilesAndStartsTheNewClient()
		{
			using (TempFolder folder = new TempFolder())
			{
				string[] args = Prepare(folder, folder.File("download2.vtmp"));
				// The old client is running before the update starts and must have exited within
				// ten seconds once the program finishes.
				Process oldClient = ClientExe.Start(args[0], false);
				string[] entries = Run(args);
				Assert.True(oldClient.WaitForExit(10000));

				string app = Path.GetDirectoryName(args[0]);
				Assert.Equal("new data", File.ReadAllText(Path.Combine(app, "data.txt")));
				// ran.txt holds the started client's version followed by the path it was given,
				// here ExePath.
				Assert.Equal("2.0.0.0 " + ExePath, UpdaterTests.WaitForFile(Path.Combine(app, "ran.txt")));
				// After success the results file is gone and no folder is left inside the
				// application folder.
				Assert.False(File.Exists(args[1]));
				Assert.Empty(Directory.GetDirectories(app));
				Assert.Contains(entries, entry => entry.Contains("Automatic software update successful."));
			}
		}

		[Fact]
		public void AFileThatCannotBePutInPlaceRollsBackTheOldFiles()
		{
			using (TempFolder folder = new TempFolder())
			{
				// Null leaves the second download missing, so it cannot be put in place.
				string[] args = Prepare(folder, null);
				string[] entries = Run(args);

				string app = Path.GetDirectoryName(args[0]);
				Assert.Equal("old data", File.ReadAllText(Path.Combine(app, "data.txt")));
				// The old client is back in place and is the one started.
				Assert.StartsWith("1.0.0.0", UpdaterTests.WaitForFile(Path.Combine(app, "ran.txt")));
				Assert.Contains(entries, entry => entry.Contains(UpdateError.FileCopyError.ToString()));
			}
		}
	}
}
