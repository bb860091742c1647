using System;
using System.ServiceProcess;

using Privifen.Library.Security.WebService;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Privifen.Library.Tools.Update {
	internal class UpdateProcess {
		/// <summary>
		/// Specifies the resource name of the update processor executable stored within the assembly.
		/// </summary>
		public const string ManifestResourceName = "Privifen.Library.Tools.Update.Client.UpdateProcessor.exe";
		#region Private Properties
		private string mainAppPath;
		private string selfTerminateService;
		public DownloadResults downloadResults;
		#endregion
		#region Constructors
		public UpdateProcess(DownloadResults downloadResults) {
			this.downloadResults = downloadResults;
		}
		#endregion
		#region Properties
		/// <summary>
		/// The location of the unique executable file.
		/// </summary>
		public string MainAppPath {
			get { return mainAppPath; }
			set { mainAppPath = value; }
		}
		public string SelfTerminateService {
			get { return selfTerminateService; }
			set { selfTerminateService = value; }
		}

		#endregion
		#region Methods
		/// <summary>
		/// Kick off the unique executable responsible for updating the application files.  Calling this
		/// method will generate the executable within the temporary directory, serialize the passed
		/// parameters, and execute the external process.
		/// </summary>
		public void Spawn() {
			// Only a finished, successful download may be handed to the updater.
			if (!downloadResults.Successful)
				throw new InvalidOperationException("DownloadResults must be successful.");

			Trace.WriteLine("UpdateProcesses.Start");

			// The updater runs from a copy in the temp directory, so it can replace the
			// application files while this assembly is unloaded.
			string exeFile = WriteUpdateProcessorExe();

			Trace.WriteLine("UpdateProcesses.Start - write complete");

			ProcessStartInfo start = new ProcessStartInfo();
			start.FileName = exeFile;
			start.Arguments = CreateCommandArgs();
			Trace.WriteLine(start.Arguments);

			// Console is used for debugging.
			start.UseShellExecute = false;
			start.CreateNoWindow = false;
			start.RedirectStandardOutput = false;

			Trace.WriteLine("UpdateProcesses.Start - start update process");

			using (Process p = Process.Start(start)) {
				Trace.WriteLine("UpdateProcesses.Start - update process started");

				// With a service name, the service stops itself after launching the updater; otherwise
				// this call blocks until the updater exits.
				if (SelfTerminateService != null && SelfTerminateService.Length > 0) {
					Trace.WriteLine("UpdateProcesses.Start - self terminate");
					// Attempt to kill service
					ServiceController svcCtrl = new ServiceController(SelfTerminateService);
					// Stop only requests the stop and does not wait for the service to reach the
					// stopped state.
					svcCtrl.Stop();
					svcCtrl.Dispose();
				} else {
					Trace.WriteLine("UpdateProcesses.Start - wait for update process to complete");
					// The other approach to self-termination is just to wait until the updater is finished.
					p.WaitForExit();
				}
			}
		}

		/// <summary>
		/// Helper method used to write the included Update Processor executable to the temp directory.
		/// </summary>
		private string WriteUpdateProcessorExe() {
			// A file stream for an external file:
			string tempPath = Path.GetTempPath();
			string filePath = Path.Combine(tempPath, "Privifen.UpdateProcessor.exe");
			// Deleting first drops an older copy; if it is locked by a running updater, the delete
			// or create throws.
			File.Delete(filePath);

			FileStream fout = File.Create(filePath);
			// A file stream for the embedded resource, opened once the file can be written:
			Stream fin = GetProcessorExeStream();
			try {
				// Iterate through the whole resource and write out to the file
				byte[] buf = new byte[1024];
				// Copy in 1 KB chunks until Read returns 0 at end of stream.
				int size = fin.Read(buf, 0, 1024);
				while (size > 0) {
					fout.Write(buf, 0, size);
					size = fin.Read(buf, 0, 1024);
				}
			} finally {
				fin.Close();
				fout.Close();
			}
			return filePath;
		}

		/// <summary>
		/// Helper method to write the download results to the temp directory.  The update processor
		/// will read the files for the list of things to update and then delete this serialized file.
		/// </summary>
		private string SerializeDownloadResults() {
			FileStream tmpFile = null;

			try {
				// GetTempFileName already creates an empty file, hence FileMode.Open rather than
				// Create.
				string tempFileName = Path.GetTempFileName();

				tmpFile = new FileStream(tempFileName, FileMode.Open);
				XmlSerializer ser = new XmlSerializer(typeof(DownloadResults));
				// The updater reads this file back and deletes it, so it is not cleaned up here.
				ser.Serialize(tmpFile, downloadResults);

				return tempFileName;
			} finally {
				if (tmpFile != null)
					tmpFile.Close();
			}
		}

		/// <summary>
		/// Attempts to extract the precompiled update processor executable stored as an embedded resource.  If
		/// missing, an exception is thrown.
		/// </summary>
		/// <seealso cref="ManifestResourceName"/>
		private Stream GetProcessorExeStream() {
			Assembly assembly = Assembly.GetExecutingAssembly();
			// GetManifestResourceStream returns null, not an exception, when the name is absent.
			Stream stream = assembly.GetManifestResourceStream(ManifestResourceName);
			if (stream != null)
				return stream;
				
			throw new UpdateException(UpdateError.InternalFailure, "The embedded update processor stream was missing.");
		}

		/// <summary>
		/// Convenience method used to create the command line arguments of the external process.
		/// </summary>
		private string CreateCommandArgs() {
			StringBuilder builder = new StringBuilder();
			builder.Append(" \"");
			// Without an explicit path, the current process executable is the application to
			// restart: off Windows, the main module is the runtime, so the entry assembly.
			if (MainAppPath != null && MainAppPath.Length > 0)
				builder.Append(MainAppPath);
			else
				builder.Append(Environment.OSVersion.Platform == PlatformID.Win32NT ? Process.GetCurrentProcess().MainModule.FileName : Assembly.GetEntryAssembly().Location);
			builder.Append("\" ");
			// Both paths are quoted so spaces survive; a path with a quote character would break
			// the argument split.
			string serFile = SerializeDownloadResults();
			builder.Append("\"");
			builder.Append(serFile);
			builder.Append("\"");
			return builder.ToString();
		}
		#endregion
	}
}
