using System;
using System.Reflection;

namespace Privifen.Library.Data
{
	/// <summary>
	/// Known data providers.
	/// </summary>
	public sealed class KnownProvider
	{
		/// <summary>
		/// The values are compared without case by IsKnownProvider, so any public string constant
		/// added here becomes a known provider with no other change.
		/// </summary>
		public const string DakStatsFootball	= "football.dakstats";
		public const string DakStatsBasketball	= "basketball.dakstats";
		public const string DakStatsVolleyball	= "volleyball.dakstats";
		public const string DakStatsBaseball	= "baseball.dakstats";
		public const string DtnFinancial		= "financial.dtn";
		public const string DtnSports			= "sports.dtn";
		public const string SqlServer			= "database.sqlserver";
		public const string OledbDatabase		= "database.oledb";
		public const string OdbcDatabase		= "database.odbc";
		public const string OracleDatabase		= "database.oracle";
		public const string SqlXmlDatabase		= "database.sqlxml";
		public const string XmlFile				= "file.xml";
		public const string PrivifenRtd		= "privifen.rtd";
		public const string SystemDateTime		= "system.datetime";

		/// <summary>
		/// Don't allow instantiation.
		/// </summary>
		private KnownProvider()
		{
		}

		/// <summary>
		/// Check to see if the provider is in the list of known providers.
		/// </summary>
		/// <param name="providerString">The provider name to check.</param>
		/// <returns>True if provider is a known provider; otherwise false.</returns>
		public static bool IsKnownProvider(string providerString)
		{
			Type type = typeof(KnownProvider);

			// Null or empty input is never a known provider.
			if (providerString == null || providerString.Length == 0)
			{
				return false;
			}

			// Reflection picks up every public static field, and only string fields are compared.
			FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach (FieldInfo field in fields)
			{
				if (field.FieldType == typeof(string))
				{
					string commandString = (field.GetValue(null)) as string;
					// Passing true ignores case, so "Database.SqlServer" matches SqlServer.
					if (string.Compare(commandString, providerString, true) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
