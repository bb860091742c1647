using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Privifen.Library.Tools
{
	/// <summary>
	/// This skips the security stack walk on each call. The methods are internal, so only this
	/// assembly can reach them.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, ComVisible(false)]
	public sealed class SafeNativeMethods
	{
		private SafeNativeMethods(){}

		#region Performance Counter Methods
		[DllImport(KERNEL32)]
		internal static extern bool QueryPerformanceCounter(out Int64 value);

		[DllImport(KERNEL32)]
		internal static extern bool QueryPerformanceFrequency(out Int64 value);
		#endregion // Performance Counter Methods

		private const string KERNEL32 = "kernel32.dll";
	}
}
