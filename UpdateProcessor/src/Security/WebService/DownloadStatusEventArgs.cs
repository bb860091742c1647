using System;

namespace Privifen.Library.Security.WebService
{
	/// <summary>
	/// Delegate to handle notifying the caller of the download status.
	/// </summary>
	public delegate void DownloadStatusEventHandler(object sender, DownloadStatusEventArgs e);

	/// <summary>
	/// Class encapsulating the event args passed when the file downloader posts its
	/// status to the caller.
	/// </summary>
	public class DownloadStatusEventArgs : EventArgs
	{
		/// <summary>
		/// Neither value is checked against the other.
		/// </summary>
		public readonly int CurrentFileIndex;
		public readonly int TotalFilesCount;

		public DownloadStatusEventArgs(int currentFileIndex, int totalFilesCount)
		{
			CurrentFileIndex = currentFileIndex;
			TotalFilesCount = totalFilesCount;
		}
	}
}
