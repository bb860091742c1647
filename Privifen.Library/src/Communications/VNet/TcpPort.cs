namespace Privifen.Library.Communications.VNet
{
    /// <summary>
    /// Defines the TCP ports used in the VNet.
    /// </summary>
    public enum TcpPort
    {
        /// <summary>
        /// Port for XRTD control messages.
        /// </summary>
        XrtdControl = 2323,

        /// <summary>
        /// Port for HTTP control messages.
        /// </summary>
        HttpControl = 8070,

        /// <summary>
        /// A Register port.
        /// </summary>
        RegisterQuery = 22102,

        /// <summary>
        /// An Update/Register port.
        /// </summary>
        UpdateQuery = 2323,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved0 = 22100,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved1,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved3 = Reserved1 + 2,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved4,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved5,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved6,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved7,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved8,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved9
    }
}
