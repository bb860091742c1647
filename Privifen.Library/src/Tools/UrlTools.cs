/*
 * Classifies strings as URLs: any valid scheme name before the scheme delimiter, or an http prefix
 * compared case-insensitively.
 */
using System;
using System.Globalization;

namespace Privifen.Library.Tools
{
	/// <summary>
	/// Summary description for UrlTools.
	/// </summary>
	public class UrlTools
	{
		#region Private Constructors
		private UrlTools() { }
		#endregion

		#region Private Properties
		private static CompareInfo compareInfo = CultureInfo.CurrentCulture.CompareInfo;
		#endregion

		#region Public Methods
		public static bool IsUrl(string file)
		{
			int i = file.IndexOf(Uri.SchemeDelimiter);

			// An index of -1 means no delimiter and 0 means an empty scheme, as in "://x"; both
			// give false.
			if (i < 1)
				return false;

			return Uri.CheckSchemeName(file.Substring(0, i));
		}

		public static bool IsHttpUrl(string file)
		{
			return compareInfo.IsPrefix(file, "http://", CompareOptions.IgnoreCase);
		}
		#endregion
	}
}
