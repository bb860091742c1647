namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Implementations save the downloaded update at the given local path.
	/// </summary>
	public interface IDownloadServiceProxy
	{
    /// <summary>
    /// Downloads the update.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="localFilePath">The local file path.</param>
		void DownloadUpdate(string request, string localFilePath);
	}
}
