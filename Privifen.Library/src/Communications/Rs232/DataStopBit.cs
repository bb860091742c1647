namespace Privifen.Library.Communications.Rs232
{
    /// <summary>
    /// Specifies the number of stop bits used on the <see cref="Rs232"/>.
    /// </summary>
    public enum DataStopBit
    {
        /// <summary>
        /// One stop bit is used.
        /// </summary>
        One = 0,

        /// <summary>
        /// 1.5 stop bits are used.
        /// </summary>
        OneFive = 1,

        /// <summary>
        /// Two stop bits are used.
        /// </summary>
        Two = 2
    }
}
