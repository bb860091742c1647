namespace Privifen.Library.Data
{
	/// <summary>
	/// Defines the command types the framework understands.
	/// </summary>
	public enum DataCommandType
	{
		/// <summary>
		/// Specifies a stored procedure command.
		/// </summary>
		StoredProcedure = 4,

		/// <summary>
		/// Specifies a table direct command.
		/// </summary>
		TableDirect = 512,

		/// <summary>
		/// Specifies a Text command.
		/// </summary>
		Text = 1,

		/// <summary>
		/// Specifies the default command type.
		/// </summary>
		Default = 1,

		/// <summary>
		/// Specifies a XPath command.
		/// </summary>
		XPath = 2
	}
}
