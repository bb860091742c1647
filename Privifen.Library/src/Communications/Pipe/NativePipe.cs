/*
 * Win32 declarations through which the named-pipe client opens a pipe with CreateFile, moves bytes
 * with overlapped WriteFile and ReadFile, collects the byte counts with GetOverlappedResult, and
 * finishes with CancelIo and CloseHandle. Every member is static.
 */
using System;
using System.Runtime.InteropServices;

namespace Privifen.Library.Communications.Pipe
{
	/// <summary>
	/// kernel32 declarations of the named-pipe client.
	/// </summary>
	internal sealed class NativePipe
	{
		/// <summary>
		/// Private, so the class is never instantiated and everything is reached statically.
		/// </summary>
		private NativePipe()
		{
		}

		#region All the API declarations
		/// <summary>
		/// Bit flags, combined for a two-way pipe: Read | Write gives 0xC0000000.
		/// </summary>
		[Flags()]
		public enum Rights: uint
		{
			//
			//From Winnt.h
			//
			Read						= 0x80000000,	// GENERIC_READ
			Write						= 0x40000000	// GENERIC_WRITE
		}

		/// <summary>
		/// OpenExisting makes CreateFile fail when no pipe of that name exists, rather than
		/// creating a file.
		/// </summary>
		public enum CreationDisposition: uint
		{
			OpenExisting				= 3
		}

		[Flags()]
		public enum OpenModes: uint
		{
			//
			//From WinBase.h
			//
			Overlapped					= 0x40000000
		}

		/// <summary>
		/// A class rather than a struct, so it marshals as a pointer and passing null sends NULL;
		/// the fields follow the Win32 SECURITY_ATTRIBUTES order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class SecurityAttributes
		{
			public int nLength;
			public IntPtr lpSecurityDescriptor;
			public int bInheritHandle;
		}

		/// <summary>
		/// The handle CreateFile returns on failure; compare any new handle against it before using
		/// it.
		/// </summary>
		public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern IntPtr CreateFile(string lpFileName, Rights dwDesiredAccess, uint dwShareMode, SecurityAttributes lpSecurityAttributes, CreationDisposition dwCreationDisposition, OpenModes dwFlagsAndAttributes, uint hTemplateFile);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool WriteFile(IntPtr handle, byte[] buffer, uint numberOfBytesToWrite, out uint numberOfBytesWritten, ref System.Threading.NativeOverlapped overlapped);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool ReadFile(IntPtr handle, [Out] byte[] buffer, uint numberOfBytesToRead, out uint numberOfBytesRead, ref System.Threading.NativeOverlapped overlapped);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool GetOverlappedResult(IntPtr handle, ref System.Threading.NativeOverlapped overlapped, ref uint numberOfBytesTransferred, bool wait);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool CancelIo(IntPtr handle);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool CloseHandle(IntPtr handle);

		[DllImport("kernel32.dll")]
		public static extern int GetLastError();
		#endregion
	}
}
