namespace Privifen.Library.Security.WebService
{
	/// <summary>
	/// Specifies Service security code so the caller may respond accordingly.
	/// </summary>
	public enum SecurityCode
	{
		/// <summary>
		/// Specifies the client attempting to access an API did not specify a valid IP Address for the client
		/// type and therefore requires verification.
		/// </summary>
		UnknownClient = 451,

		/// <summary>
		/// Specifies the client is verified, but is not authorized to access any information on the system.
		/// </summary>
		NotAuthorized = 452,
    }
}
