namespace Privifen.Library.Communications.Rs232
{
    /// <summary>
    /// Note: Retained in project to keep interface unchanged...
    /// </summary>
    /// <param name="data">Data to pass to the handler callback.</param>
    /// <returns>The return data.</returns>
    public delegate byte[] DataReceivedHandler(byte[] data);
}
