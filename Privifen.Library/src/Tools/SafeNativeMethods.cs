/*
 * Reads the high-resolution performance counter and its frequency, calling kernel32 on Win32NT and
 * the Stopwatch timestamp elsewhere. Both methods test the same platform condition, so a counter
 * and its frequency always come from the same source, and elapsed seconds are (later − earlier) /
 * frequency. The non-Windows path always returns true.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

namespace Privifen.Library.Tools
{
	[SuppressUnmanagedCodeSecurity, ComVisible(false)]
	public sealed class SafeNativeMethods
	{
		/// <summary>
		/// The private constructor prevents instances; the class only holds static methods.
		/// </summary>
		private SafeNativeMethods(){}

		#region Performance Counter Methods
		// Where kernel32 is not there (Mono on other systems), Stopwatch reads the same counter.
		internal static bool QueryPerformanceCounter(out Int64 value)
		{
			// Testing the platform first means the kernel32 import is never resolved on other
			// systems, because P/Invoke binds on the first call.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return KernelQueryPerformanceCounter(out value);
			value = Stopwatch.GetTimestamp();
			return true;
		}

		internal static bool QueryPerformanceFrequency(out Int64 value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return KernelQueryPerformanceFrequency(out value);
			value = Stopwatch.Frequency;
			return true;
		}

		[DllImport(KERNEL32, EntryPoint = "QueryPerformanceCounter")]
		private static extern bool KernelQueryPerformanceCounter(out Int64 value);

		[DllImport(KERNEL32, EntryPoint = "QueryPerformanceFrequency")]
		private static extern bool KernelQueryPerformanceFrequency(out Int64 value);
		#endregion // Performance Counter Methods

		private const string KERNEL32 = "kernel32.dll";
	}
}
