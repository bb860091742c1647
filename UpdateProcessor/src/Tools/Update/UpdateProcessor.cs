using System;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Privifen.Library.Security.WebService;
using System.Runtime.CompilerServices;

namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Delegate for progress events reported by the UpdateProcessor class.
	/// </summary>
	internal delegate void UpdateProcessorProgressChangedHandler(object sender,
		UpdateProcessorProgressChangedEventArgs e);

	/// <summary>
	/// Event args for progress events reported by the UpdateProcessor class.
	/// </summary>
	internal class UpdateProcessorProgressChangedEventArgs : EventArgs
	{
		public readonly int CurrentProgress;
		public readonly int TotalProgress;

		public UpdateProcessorProgressChangedEventArgs(int currentProgress, int totalProgress)
		{
			CurrentProgress = currentProgress;
			TotalProgress = totalProgress;
		}
	}
	
	/// <summary>
	/// Single instance that runs the update on its own thread. It stops the client, reads the
	/// download results, swaps in the new files with a backup, restarts the client and records the
	/// outcome in UpdateError.
	/// </summary>
	internal class UpdateProcessor
	{
		#region Events
		public event UpdateProcessorProgressChangedHandler ProgressChanged;
		public event EventHandler UpdateCompleted;
		#endregion

		#region Member Variables
		/// <summary>
		/// DoUpdate fires three progress steps: after stopping the client, after reading the
		/// results and after copying. So the bar ends at 3 of 3.
		/// </summary>
		int totalUpdateSteps = 3;
		int currentUpdateStep = 0;				
		
		static UpdateProcessor instance;
		Thread updateThread;
		UpdateError updateError;
		string oldVersionPath;
		#endregion
		
		private UpdateProcessor()
		{
			// Starts as a failure, so any path that never sets a result is reported as
			// InternalFailure.
			updateError = UpdateError.InternalFailure;
			// The folder holding the client executable. New files are moved into it and old ones
			// backed up out of it. EntryPoint.CommandLineArgs must already be parsed.
			oldVersionPath = Path.GetDirectoryName(EntryPoint.CommandLineArgs.ClientExecutablePath);
		}

		#region Public Properties
		public static UpdateProcessor Instance
		{
			get { return instance; }
		}
		#endregion

		/// <summary>
		/// Not thread-safe; Main calls it once before the form is shown.
		/// </summary>
		public static UpdateProcessor Create()
		{
			if(instance == null) 
				instance = new UpdateProcessor();
			return instance;
		}

		#region Public Methods
		public bool IsUpdating
		{
			get { return updateThread.IsAlive; }
		}

		public UpdateError UpdateError
		{
			get { return updateError; }
			set { updateError = value; }
		}

		public void BeginUpdate()
		{
			updateThread = new Thread(new ThreadStart(UpdateThreadProc));
			updateThread.Name = "Update Thread";
			// A foreground thread keeps the process alive while files are being moved, even if the
			// UI thread finishes.
			updateThread.IsBackground = false;
			updateThread.Priority = ThreadPriority.BelowNormal;
			updateThread.Start();
		}
		#endregion

		#region Threading
		/// <summary>
		/// Every exception ends here and is logged, and UpdateCompleted is always raised so the
		/// form can close.
		/// </summary>
		private void UpdateThreadProc()
		{
			try
			{
				DoUpdate();
			}
			catch(ThreadInterruptedException) {}
			catch(Exception e) { EventLogUtility.WriteEntry(e); }
			catch
			{
				EventLogUtility.WriteEntry(Thread.CurrentThread.Name + " thread threw an exception",
					EventLogEntryType.Error);
			}
			finally{
				FireUpdateCompletedEvent();
			}
		}

		private void DoUpdate()
		{
			EventLogUtility.WriteEntry("Auto-update started",
				System.Diagnostics.EventLogEntryType.Information);

			// Stop the calling executable
			if(ProcessStopper.Stop(EntryPoint.CommandLineArgs.ClientExecutablePath) != 0){
				// Stop returns how many matching processes survived. Any survivor aborts the
				// update before a file is touched.
				updateError = UpdateError.CallingExeNotStopped;
				return;
			}
			FireProgressChangedEvent();
			
			// If the results file cannot be read, the exception reaches UpdateThreadProc and
			// UpdateError stays InternalFailure.
			DownloadResults downloadResults = DeserializeDownloadResults(EntryPoint.CommandLineArgs.DownloadResultsPath);
			
			// The first entry names the executable that is restarted afterwards. An empty result
			// list throws here.
			string newExePath = Path.Combine(oldVersionPath,downloadResults[0].OriginalName);

			// Go ahead and update the progress bar
			FireProgressChangedEvent();
						
			// Copy the new version into place
			bool success = CopyNewVersion(downloadResults);

			FireProgressChangedEvent();

			// Runs whether or not the copy succeeded. After a rollback the same path holds the
			// restored old executable.
			StartNewVersion(newExePath);
			
			// Set the error code for inspection by the calling program
			if(!success)
				updateError = UpdateError.FileCopyError;
			else
				updateError = UpdateError.Success;
		}

		/// <summary>
		/// The stream is closed even when deserialization throws.
		/// </summary>
		private DownloadResults DeserializeDownloadResults(string downloadResultsPath)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DownloadResults));

			FileStream serializedStream = null;
			try{
				serializedStream = new FileStream(downloadResultsPath, FileMode.Open);
				return (DownloadResults)serializer.Deserialize(serializedStream);
			}
			finally {
				if(serializedStream != null)
					serializedStream.Close();
			}
		}

		/// <summary>
		/// Each installed file is moved into a fresh temp folder, then the download is moved into
		/// its place. For example, app.exe goes to temp\app.exe and the new app.exe takes its
		/// place. If the next file's download is missing, rollback moves temp\app.exe back. Returns
		/// false after a rollback. Throws before touching anything if any download was
		/// unsuccessful.
		/// </summary>
		private bool CopyNewVersion(DownloadResults downloadResults)
		{
			if(!downloadResults.Successful){
				try{
					// Best effort, so a failed delete cannot hide the InternalFailure.
					downloadResults.CleanUp();
				}
				catch{}
				throw new UpdateException(UpdateError.InternalFailure);
			}

			string tempDirectory = null;
			bool restored = true;

			try{
				tempDirectory = CreateTempDirectory(oldVersionPath);

				foreach(FileDownloadStatus downloadedFile in downloadResults)
				{
					string destinationPath = Path.Combine(oldVersionPath,downloadedFile.OriginalName);
					string sourcePath = Path.Combine(tempDirectory,downloadedFile.OriginalName);

					// The backup has to come first, because File.Move fails when the destination
					// exists.
					if(File.Exists(destinationPath))
						File.Move(destinationPath, sourcePath);

					// Checked after the backup, so the rollback can restore the file just moved
					// aside.
					if(!File.Exists(downloadedFile.LocalPath))
						throw new UpdateException(UpdateError.FileCopyError);

					File.Move(downloadedFile.LocalPath,destinationPath);
				}
			}
			catch{
				// Roll back to the old version; backups that could not be restored are kept
				restored = RollbackToOldVersion(tempDirectory, downloadResults);
				return false;
			}
			finally{
				// Runs after success and after rollback. Moved downloads no longer exist at
				// LocalPath, so only leftovers are deleted.
				try{
					downloadResults.CleanUp();
				}
				catch{}

				// Delete the temporary directory, unless it still holds the only backups
				if(restored){
					try{
						// Read-only backups would make the recursive delete fail.
						MakeAllFilesWritable(tempDirectory);
						Directory.Delete(tempDirectory, true);
					}
					catch{}
				}
			}

			return true;
		}

		/// <summary>
		/// Forces all files in directory to be writable so that the directory may
		/// be deleted without an exception being thrown due to access permissions.
		/// </summary>
		/// <param name="directoryPath">Full path to a directory.</param>
		private void MakeAllFilesWritable(string directoryPath)
		{
			// Replacing all attributes with Archive clears ReadOnly. Only top-level files are
			// visited. A null path returns here because Directory.Exists is false.
			if(!Directory.Exists(directoryPath))
				return;

			string[] filePaths = Directory.GetFiles(directoryPath);
			foreach(string currentFilePath in filePaths)
				if(File.Exists(currentFilePath))
					File.SetAttributes(currentFilePath, FileAttributes.Archive);
		}

		/// <summary>
		/// Picks the first free name of temp, temp1, temp2 and so on. For example, if temp and
		/// temp1 exist, temp2 is created.
		/// </summary>
		private string CreateTempDirectory(string oldVersionPath)
		{
			int attemptCount = 0;
			string tempDirectoryName = Path.Combine(oldVersionPath,"temp");
			while(Directory.Exists(tempDirectoryName))
			{
				attemptCount++;
				tempDirectoryName = Path.Combine(oldVersionPath,"temp" + attemptCount.ToString());
			}

			Directory.CreateDirectory(tempDirectoryName);

			return tempDirectoryName;
		}

		/// <summary>
		/// Moves every backed-up file back into the install folder, deleting whatever new file sits
		/// there. A null tempDirectory does nothing. A failure part-way is logged, the remaining
		/// backups stay in the temp folder and false is returned.
		/// </summary>
		private bool RollbackToOldVersion(string tempDirectory, DownloadResults downloadResults)
		{
			if(Directory.Exists(tempDirectory)){
				try{
					string[] oldVersionFilePaths = Directory.GetFiles(tempDirectory);

					for(int i=0;i<oldVersionFilePaths.Length;i++)
					{
						string currentFilePath = Path.Combine(oldVersionPath,Path.GetFileName(oldVersionFilePaths[i]));

						if(File.Exists(currentFilePath))
						{
							try{
								// Clears ReadOnly so the delete can succeed. If that fails, the
								// delete is tried anyway.
								File.SetAttributes(currentFilePath, FileAttributes.Archive);
							}
							catch{};

							File.Delete(currentFilePath);
						}

						File.Move(oldVersionFilePaths[i], currentFilePath);
					}
				}
				catch{
					EventLogUtility.WriteEntry("Auto-Update failed completely.  The software could not be restored to a functional state.",
						EventLogEntryType.Error);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The updater's own executable path (off Windows, where the main module is the runtime,
		/// its entry assembly) is passed as the only argument, then this waits until
		/// the new process is idle for input. Nothing starts if the file is missing.
		/// </summary>
		private void StartNewVersion(string newExeFilePath)
		{
			if(File.Exists(newExeFilePath))
			{
				using(Process currentProcess = Process.GetCurrentProcess())
				using(Process newProcess = System.Diagnostics.Process.Start(new ProcessStartInfo(newExeFilePath, Environment.OSVersion.Platform == PlatformID.Win32NT ? currentProcess.MainModule.FileName : Assembly.GetEntryAssembly().Location)))
					newProcess.WaitForInputIdle();
			}
		}
		#endregion

		#region Event Handlers
		private void batchDownloader_DownloadStatus(object sender, 
			DownloadStatusEventArgs e)
		{
			FireProgressChangedEvent();
		}
		#endregion

		#region Event Triggers
		/// <summary>
		/// The step is counted before handlers run, and handlers run on the update thread.
		/// </summary>
		private void FireProgressChangedEvent()
		{
			currentUpdateStep++;
			if(ProgressChanged != null)
				ProgressChanged(this, new UpdateProcessorProgressChangedEventArgs(currentUpdateStep,totalUpdateSteps));
		}

		private void FireUpdateCompletedEvent()
		{
			if(UpdateCompleted != null)
				UpdateCompleted(this, EventArgs.Empty);
		}
		#endregion

		#region DLL Comparison
		/// <summary>
		/// Attempts to get the local version number for the client executable path.
		/// </summary>
		/// <returns>The local version.</returns>
		/// <exception cref="UpdateException">If the main module of the calling executable was not specified or does not exist.</exception>
		private Version GetLocalVersion()
		{
			string clientExecutablePath = EntryPoint.CommandLineArgs.ClientExecutablePath;

			if(clientExecutablePath == null || !File.Exists(clientExecutablePath))
				throw new UpdateException(UpdateError.InternalFailure,
					"Unable to determine local version because the main module of the calling executable was not specified or does not exist.");

			FileVersionInfo clientExeVersionInfo = FileVersionInfo.GetVersionInfo(clientExecutablePath);
			return new Version(clientExeVersionInfo.FileVersion);
		}
		#endregion
	}
}
