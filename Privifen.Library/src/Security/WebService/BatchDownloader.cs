/*
 * Downloads each requested file into its own new temp file through the download service proxy, and
 * returns one status per file in the same order. Each file gets up to MaxDownloadRetry attempts.
 * After a failed attempt the partial file is deleted, the exception is recorded, and the proxy's
 * public StartSession method is invoked through reflection if it has one. DownloadStatus fires
 * before each file and once more at the end with the index equal to the count.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Privifen.Library.Security.WebService
{
	public class BatchDownloader
	{
		#region Constructors
		public BatchDownloader(Tools.Update.IDownloadServiceProxy downloadServiceProxy)
		{
			this.downloadServiceProxy = downloadServiceProxy;
		}
		#endregion // Constructor Methods
		#region Public Methods
		/// <returns>A list of FileInfo objects containing the path to the downloaded file and its original name.</returns>
		public DownloadResults DownloadFiles(string[] neededFiles)
		{
			int neededFileCount = neededFiles.Length;
			FileDownloadStatus[] fileDownloads = new FileDownloadStatus[neededFileCount];

			Trace.WriteLine("AutoUpdates - DOWNLOADING REQUIRED UPDATE FILES...");
			for (int i=0; i<neededFileCount; i++)
			{
				Trace.WriteLine("AutoUpdates - FireDownloadStatusEvent()");
				// The index is zero-based, so with 3 files the events report 0/3, 1/3 and 2/3
				// before each download.
				FireDownloadStatusEvent(i, neededFileCount);

				Trace.WriteLine("AutoUpdates - DownloadFile: " + neededFiles[i]);
				fileDownloads[i] = DownloadFile(neededFiles[i]);
			}
            Trace.WriteLine("AutoUpdates - UPDATE FILE DOWNLOAD COMPLETE!");

			// The final 3/3 event signals that the loop has finished.
			FireDownloadStatusEvent(neededFileCount, neededFileCount);

			Trace.WriteLine("AutoUpdates - RETURN DOWNLOAD RESULTS");
			return new DownloadResults(fileDownloads);
		}
		#endregion // Public Methods

		#region Private Methods
		private string GetFileName(string path)
		{
			string[] parts = path.Split('/', '\\');
			if (parts.Length > 0)
				return parts[parts.Length-1];
			else
				return String.Empty;
		}

		private FileDownloadStatus DownloadFile(string fileNeeded)
		{
			Trace.WriteLine("AutoUpdates - DownloadFile(" + fileNeeded + ") - Enter");

			FileDownloadStatus downloadInfo = new FileDownloadStatus();
			string fileToSave = null;
			
			// Breaks on the first success. After four failures the status holds the last attempt's
			// exception, and OriginalName is not set.
			for (int count = 0; count < MaxDownloadRetry; count++)
			{
				try
				{
					Trace.WriteLine("AutoUpdates - GetTempFileName");
					// Each attempt uses a fresh name, so a retry never writes into a file left by
					// an earlier attempt.
					fileToSave = SafeGetTempFileName();

					Trace.WriteLine("AutoUpdates - DownloadUpdate: " + fileNeeded + ", " + fileToSave);
					downloadServiceProxy.DownloadUpdate(fileNeeded, fileToSave);

					downloadInfo.LocalPath = fileToSave;
					downloadInfo.Successful = true;
					// Keeps only the last segment after '/' or '\', so "a/b\\c.dll" gives "c.dll".
					downloadInfo.OriginalName = GetFileName(fileNeeded);
					downloadInfo.ErrorException = null;
					break;
				}
				catch(Exception exception)
				{
					Trace.WriteLine("AutoUpdates - DownloadFile - Error: " + exception.Message);

					try
					{
						//Erase the file copied to local machine
						if(fileToSave != null && File.Exists(fileToSave))
							File.Delete(fileToSave);
					}catch
					{
						// There is a need to clean the failed downloads but we 
						// have already tried and may have been able to clean some if not all files.
					}

					// Resets the fields a failed attempt leaves behind; a later success overwrites
					// them all.
					downloadInfo.LocalPath = null;
					downloadInfo.Successful = false;
					downloadInfo.ErrorException = exception;

					// Looked up by name, so a proxy type without a public StartSession simply
					// skips this step. An exception thrown by StartSession is traced and does not
					// stop the retries.
					MethodInfo m = downloadServiceProxy.GetType().GetMethod("StartSession");
					if(m != null)
					{
						try
						{
							m.Invoke(downloadServiceProxy, new object[0]);
						}catch (Exception ex)
						{
							Trace.WriteLine("AutoUpdates - DownloadFile - StartSession Error\n" + ex.ToString());
						}
					}

					continue;
				}
			}

			Trace.WriteLine("AutoUpdates - DownloadFile(" + fileNeeded + ") - Exit");
			return downloadInfo;
		}

		private string SafeGetTempFileName()
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".vtmp");
		}

		private void FireDownloadStatusEvent(int currentFileIndex, int totalFilesCount)
		{
			// Handler exceptions are traced and swallowed, so a failing subscriber does not stop
			// the downloads.
			if (this.downloadStatus!=null)
			{
				try
				{
					this.downloadStatus(this, new DownloadStatusEventArgs(currentFileIndex, totalFilesCount));
				}catch(Exception exception)
				{
					Trace.WriteLine("AutoUpdates - FireDownloadStatusEvent failed\n" + exception.ToString());
				}
			}
		}
		#endregion // Private Methods

		#region Events
		/// <summary>This event will fire each time we are about to start downloading the next file.</summary>
		public event DownloadStatusEventHandler DownloadStatus
		{
			add { this.downloadStatus = (DownloadStatusEventHandler) System.Delegate.Combine(this.downloadStatus, value); }
			remove { this.downloadStatus = (DownloadStatusEventHandler) System.Delegate.Remove(this.downloadStatus, value); }
		}
		#endregion // Events

		#region Fields/Properties
		/// <summary>
		/// Total attempts per file, including the first.
		/// </summary>
		private const int MaxDownloadRetry = 4;

		/// <summary>This event will fire each time we are about to start downloading the next file.</summary>
		private DownloadStatusEventHandler downloadStatus;

		private Privifen.Library.Tools.Update.IDownloadServiceProxy downloadServiceProxy;
		#endregion // Fields/Properties
	}
}
