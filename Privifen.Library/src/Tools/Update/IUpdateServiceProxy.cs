namespace Privifen.Library.Tools.Update
{
    /// <summary>
    /// Adds a settable service address to the IUpdateService calls.
    /// </summary>
    public interface IUpdateServiceProxy : IUpdateService
	{
        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
		string Url { get; set; }
	}
}
