namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Internal callback for progress changes while updates are being processed.
	/// </summary>
	internal delegate void UpdateProcessorProgressChangedHandler(object sender, UpdateProcessorProgressChangedEventArgs e);
}
