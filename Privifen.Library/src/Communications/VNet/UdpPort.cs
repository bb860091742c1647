namespace Privifen.Library.Communications.VNet
{
    /// <summary>
    /// Defines the UDP ports used in the VNet.
    /// </summary>
    public enum UdpPort
    {
        /// <summary>
        /// Port for XRTD control messages.
        /// </summary>
        XrtdControl = 22101,

        /// <summary>
        /// Port for XRTD Discovery messages.
        /// </summary>
        XrtdDiscovery = 22102,

        /// <summary>
        /// Port for XRTD Trigger messages.
        /// </summary>
        XrtdTrigger = 22103,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved0 = 22100,

        /// <summary>
        /// Reserved port between 22100-22199.
        /// </summary>
        Reserved4 = Reserved0 + 4,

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
