namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Reports the current version and the files that make up an update.
	/// </summary>
	public interface IUpdateService
	{
        /// <summary>
        /// Gets the version.
        /// </summary>
		string GetCurrentVersion();
		/// <summary>
		/// Gets the update file list for
		/// this resource.
		/// </summary>
		/// <returns>Returns a string[]</returns>
        string[] GetUpdateFileList();
	}
}
