namespace Privifen.Library.Security.WebService
{
    /// <summary>
    /// Specifies the client types able to access a web service or various resources contained within.
    /// </summary>
    public enum ClientType
    {
        /// <summary>
        /// Client is of an unknown type. Typically used for denial of access.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Client is a guest and will typically have limited capabilities.
        /// </summary>
        Guest = 1,

        /// <summary>
        /// Client is a player and will have resource access within the capabilities defined for a player.
        /// </summary>
        Player = 2,

        /// <summary>
        /// Client is a controller and has all access and rights within the network system.
        /// </summary>
        Controller = 3,

        /// <summary>
        ///  Client is a data client of an agent's data, but has no rights to modify agent data globally.
        /// </summary>
        DataClient = 4
    }
}
