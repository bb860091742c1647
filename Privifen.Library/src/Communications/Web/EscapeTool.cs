/*
 * Derives from Uri only to reach its protected static EscapeString and protected instance Unescape
 * methods, building a throwaway instance through the private constructor when unescaping.
 */
using System;

namespace Privifen.Library.Communications.Web
{
	/// <summary>
	/// Works around problems with escaping strings in Uri.
	/// </summary>
	public class EscapeTool:Uri
	{
		// This class is not intended to be instantiated independently.
		private EscapeTool() : base("http://localhost")
		{
		}
		
		/// <summary>
		/// Escapes a string using URI encoding.
		/// </summary>
		/// <param name="stringToEscape">The string to escape.</param>
		/// <returns>The escaped string.</returns>
		public static string EscapeString(string stringToEscape)
		{
			// A null or empty string is returned as it is, without calling Uri.
			if(stringToEscape==null || stringToEscape.Length<1)
				return stringToEscape;
			return Uri.EscapeString(stringToEscape);
		}

		/// <summary>
		/// Unescapes a string using URI encoding.
		/// </summary>
		/// <param name="stringToUnescape">The string to unescape.</param>
		/// <returns>The unescaped string.</returns>
		public static string UnescapeString(string stringToUnescape)
		{
			if(stringToUnescape==null || stringToUnescape.Length<1)
				return stringToUnescape;
			// Unescape is an instance method, so each call builds a new EscapeTool on a fixed base
			// address.
			return new EscapeTool().Unescape(stringToUnescape);
		}
	}
}
