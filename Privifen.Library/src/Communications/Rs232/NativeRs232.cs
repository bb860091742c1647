/*
 * Declares the kernel32 serial-port and file functions as static P/Invoke methods, along with the
 * structures, flag enums and constants they take, in a sealed class that cannot be instantiated. A
 * caller opens a port with CreateFile (OPEN_EXISTING, GENERIC_READ | GENERIC_WRITE, and
 * FILE_FLAG_OVERLAPPED for asynchronous use), which returns InvalidHandleValue on failure. The
 * caller then sizes the driver queues with SetupComm and reads, edits and writes the DCB with
 * GetCommState, BuildCommDCB and SetCommState. Timeouts are set with SetCommTimeouts. Bytes move
 * through the ReadFile and WriteFile overloads, either blocking or overlapped, and the handle is
 * released with CloseHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace Privifen.Library.Communications.Rs232
{
	#region Native Rs232 Enums and Structs

	internal sealed class NativeRs232
	{
		/// <summary>
		/// Every member is static, so the private constructor only prevents instances.
		/// </summary>
		private NativeRs232()
		{
		}
	

		#region All the API declarations
		/// <summary>
		/// The fields mirror the Win32 DCB in order, 28 bytes in all: three ints, three shorts,
		/// eight bytes and a final short. Each field already sits on its natural boundary, so
		/// Pack=1 adds no padding. Win32 expects DCBlength to hold the structure size before
		/// SetCommState is called.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)]
			public struct DCB 
		{
			//
			//From MSDN
			//
			public int    DCBlength; 
			public int    BaudRate; 
			/// <summary>
			/// The native DCB packs its one-bit flag fields into a single 32-bit word, so they are
			/// read and set here by masking this int.
			/// </summary>
			public int    Bits1;			//See the remainder of the Bits to understand this one.
			public short    wReserved; 
			public short    XonLim; 
			public short    XoffLim; 
			public byte    ByteSize; 
			public byte    Parity; 
			public byte    StopBits; 
			public byte    XonChar; 
			public byte    XoffChar; 
			public byte    ErrorChar; 
			public byte    EofChar; 
			public byte    EvtChar; 
			public short    wReserved2; 
		}
		/// <summary>
		/// All values are milliseconds. For a read, Win32 allows ReadTotalTimeoutMultiplier times
		/// the bytes requested plus ReadTotalTimeoutConstant. For example, a multiplier of 10 and a
		/// constant of 100 give 600 ms for a 50-byte read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)]
			public struct CommTimeouts 
		{
			//
			//From MSDN doc
			//
			public int ReadIntervalTimeout; 
			public int ReadTotalTimeoutMultiplier; 
			public int ReadTotalTimeoutConstant; 
			public int WriteTotalTimeoutMultiplier; 
			public int WriteTotalTimeoutConstant; 
		}
		/// <summary>
		/// Used only by WaitCommEvent. The ReadFile, WriteFile and GetOverlappedResult imports take
		/// System.Threading.NativeOverlapped instead. hEvent holds an event from CreateEvent, which
		/// is signalled when the operation completes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)]
			public struct OVERLAPPED
		{
			public int Internal; 
			public int InternalHigh; 
			public int Offset; 
			public int OffsetHigh; 
			public IntPtr hEvent; 
		}
		/// <summary>
		/// Embeds a full DCB by value, so the DCB layout above also fixes where the provider fields
		/// fall.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)]
			public struct CommConfig 
		{
			//It appears that even though the container doesn't use them, you must
			//declare the fields for the arrays to be proper size.
			public int     dwSize;
			public short    wVersion;
			public short    wReserved;
			public DCB    dcbx;
			public int     dwProviderSubType;
			public int     dwProviderOffset;
			public int     dwProviderSize;
			public byte    wcProviderData;

		}
		/// <summary>
		/// Values are bit flags meant to be ORed together; for example, Duplex is InBound |
		/// OutBound = 3.
		/// </summary>
		[Flags()]
			public enum OpenModes: uint
		{
			//
			//From WinBase.h
			//
			InBound						= 0x00000001,
			OutBound					= 0x00000002,
			Duplex						= InBound | OutBound,

			FirstPipeInstance			= 0x00080000,
			WriteThrough				= 0x80000000,
			Overlapped					= 0x40000000,
		//
		//From Winnt.h
		//
			WriteDac					= 0x00040000, 
			WriteOwner					= 0x00080000, 
			AccessSystemSecurity		= 0x01000000

		}

		/// <summary>
		/// Values to compare against GetLastError after a call fails. IoPending means an overlapped
		/// operation was started and has not finished yet.
		/// </summary>
		public enum Errors:int
		{
			/// <summary>
			/// From winerror.h
			/// </summary>
			Success						=	0,
			CannotConnect				=	2, //Cannot connect to port.  Didn't exist, or some other non-PIPE_BUSY error event.
			InvalidHandle				=	6, //Handle is bad.  Sizeof Overlapped struct is wrong. 
			PipeBusy					=	231, //The port/file alredy open & is using 'single client only mode' 
			NoData						=	232, //Pipe is in non-blocking mode and no data is present
			NotConnected				=	233, //No process on other end of port.
			MoreData					=	234, //ERROR_MORE_DATA
			Connected					=	535,
			Listening					=	536, //No client is connected yet.  Wait for it.
			IoPending					=	997, //Normal.. wait for result 
		
		}

		//
		//From the docs for Visual C++.
		//
		public enum Lines: int
		{
			/// <summary>
			/// Values are passed to EscapeCommFunction after a cast to uint, because its ifunc
			/// parameter is unsigned.
			/// </summary>
			SetRts				=	3,	//Set the Request To Send Line
			ClearRts			=	4,	//Clear the Request To Send Line
			SetDtr				=	5,	//Set the Data Terminal Ready Line
			ClearDtr			=	6,	//Clear the Data Terminal Ready Line.
			ResetDev			=	7,	//Reset the Port.. don't do this unless it REALLY needs it.
			SetBreak			=	8,	//Set the Transmit line to the BREAK state
			ClearBreak			=	9	//Clear the Transmit Line  
		}

		//
		//From the docs for Visual C++.
		//
		[Flags()] 
			public enum EventMasks: int
		{
			/// <summary>
			/// Bits are ORed into the mask given to SetCommMask and come back in WaitCommEvent's
			/// Mask argument. For example, ReceiveChar | ClearToSend is 0x0009.
			/// </summary>
			ReceiveChar			=	0x0001,	//A Char was put in the input buffer.
			ReceiveFlag			=	0x0002,	//The EventChar was put in the input buffer
			TransmitBufferEmpty	=	0x0004,	//The Output buffer has all the chars moved to port
			ClearToSend			=	0x0008, //The CTS signal has changed.
			DataSetReady		=	0x0010,	//The DSR signel has changed.
			ReceiveLine			=	0x0020,	//RLSD (Data carrier Detect, aka DCD) State changed.
			Break				=	0X0040,	//Break condition detected
			StatusError			=	0X0080, //Error..make sure to call ClearCommError..sets last err.
			Ring				=	0x0100	//Ring indicator signal detected
		}

		//
		//From the driver .h file
		//
		[Flags()]
			public enum ModemStatusBits: int
		{
			/// <summary>
			/// Test these bits against the value GetCommModemStatus writes into lpModemStatus. For
			/// example, 0x0030 means both CTS and DSR are on.
			/// </summary>
			ClearToSendOn		=	0x0010, 
			DataSetReadyOn		=	0x0020,
			RingIndicatorOn		=	0x0040,
			CarrierDetect		=	0x0080
		}

		/// <summary>
		/// The values are separate bits with the same numbers as the PURGE_ constants.
		/// TransmitClear | ReceiveClear (0xC) discards both queues.
		/// </summary>
		public enum PurgeBuffers: int
		{
			ReceiveAbort		=	0x2,
			ReceiveClear		=	0x8,
			TransmitAbort		=	0x1,
			TransmitClear		=	0x4
		}

		/// <summary>
		/// Plain int copies of PurgeBuffers, so they can be passed straight to PurgeComm's int
		/// dwFlags.
		/// </summary>
		public const int PURGE_RXABORT		=	0x0002;
		public const int PURGE_RXCLEAR		=	0x0008;
		public const int PURGE_TXABORT		=	0x0001;
		public const int PURGE_TXCLEAR		=	0x0004;
		
		/// <summary>
		/// GENERIC_READ has the top bit set, so as a signed int it needs an unchecked cast and
		/// comes out negative.
		/// </summary>
		public const int GENERIC_READ		=	unchecked((int)0x80000000);
		public const int GENERIC_WRITE		=	0x40000000;
		public const int OPEN_EXISTING		=	3;
		public const int IO_BUFFER_SIZE		=	1024;

		public const int FILE_FLAG_OVERLAPPED	=	0x40000000;

		/// <summary>
		/// WaitForSingleObject returns WAIT_OBJECT_0 when the handle is signalled and WAIT_TIMEOUT
		/// when the wait runs out. Passing INFINITE (-1, all bits set) as the wait time never times
		/// out.
		/// </summary>
		public const int WAIT_OBJECT_0			=	0;
		public const int WAIT_TIMEOUT			=	258;
		public const int INFINITE				=	-1;

		/// <summary>
		/// CreateFile reports failure with this value (-1), not with zero, so handles must be
		/// checked against it.
		/// </summary>
		public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

		/// <summary>
		/// Typed wrappers around the same constants, used by the CreateFile overload declared with
		/// SetLastError.
		/// </summary>
		[Flags()]
		public enum EFileAccess: int
		{
			GenericRead			=	GENERIC_READ,
			GenericWrite		=	GENERIC_WRITE
		}

		public enum ECreationDisposition: int
		{
			OpenExisting		=	OPEN_EXISTING
		}

		[Flags()]
		public enum EFileAttributes: int
		{
			Overlapped			=	FILE_FLAG_OVERLAPPED
		}

		/// <summary>
		/// Fills a DCB from a mode definition string and returns nonzero on success; the other DCB
		/// fields keep their current values.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int BuildCommDCB(string lpDef,ref DCB lpDCB);

		[DllImport("kernel32.dll")]
		public static extern int ClearCommError(IntPtr hFile, int lpErrors, int l);

		[DllImport("kernel32.dll")]
		public static extern int CloseHandle(IntPtr hObject);

		/// <summary>
		/// Passing 0 for lpEventAttributes gives default security. The returned handle is what goes
		/// into OVERLAPPED.hEvent.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern IntPtr CreateEvent(int lpEventAttributes,int bManualReset,int bInitialState,[MarshalAs(UnmanagedType.LPStr)] string lpName);

		/// <summary>
		/// This overload does not set SetLastError, so Marshal.GetLastWin32Error is not reliable
		/// after it. The enum-typed overload below does capture the error code.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern IntPtr CreateFile([MarshalAs(UnmanagedType.LPStr)] string lpFileName,int dwDesiredAccess,int dwShareMode,int lpSecurityAttributes,int dwCreationDisposition,int dwFlagsAndAttributes,int hTemplateFile);

		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern IntPtr CreateFile([MarshalAs(UnmanagedType.LPStr)] string lpFileName,EFileAccess dwDesiredAccess,int dwShareMode,int lpSecurityAttributes,ECreationDisposition dwCreationDisposition,EFileAttributes dwFlagsAndAttributes,int hTemplateFile);

		//Function that controls movement to Stop transmit flag.  This is probably 
		//not used for any real reason..because there is a better function: PurgeComm.
		[DllImport("kernel32.dll")]
		public static extern bool EscapeCommFunction(IntPtr hFile, uint ifunc);

		//Don't use.  use PurgeComm
		[DllImport("kernel32.dll")]
		public static extern bool FlushFileBuffers (IntPtr hFile);

		[DllImport("kernel32.dll")]
		public static extern int FormatMessage(
			int dwFlags,
			int lpSource,
			int dwMessageId,
			int dwLanguageId,
			[MarshalAs(UnmanagedType.LPStr)] string lpBuffer,
			int nSize,
			int Arguments);

		/// <summary>
		/// Writes the text for an error code into lpBuffer; nSize should match the StringBuilder's
		/// capacity.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int	FormatMessageA( 
			int						dwFlags, 
			int						lpSource,
			int						dwMessageId, 
			int						dwLanguageId, 
			System.Text.StringBuilder lpBuffer, 
			int						nSize, 
			int						Arguments ); 

		/// <summary>
		/// On success, lpModemStatus receives a mask of ModemStatusBits.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern bool GetCommModemStatus(IntPtr hFile, ref int lpModemStatus);

		//Undocumented, but uses all the port mode stuff from the registry.
		[DllImport("kernel32.dll")]
		public static extern int GetCommState(IntPtr hCommDev,ref DCB lpDCB);

		/// <summary>
		/// Returns nonzero on success and fills the structure with the port's current timeouts.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int GetCommTimeouts(IntPtr hFile,ref CommTimeouts lpCommTimeouts);

		/// <summary>
		/// Called directly, this can return a code left by the runtime's own calls. After imports
		/// marked SetLastError, Marshal.GetLastWin32Error returns the call's own code.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int GetLastError();

		/// <summary>
		/// With wait set to true, this blocks until the pending ReadFile or WriteFile that used the
		/// same NativeOverlapped finishes, then stores the byte count.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool GetOverlappedResult(IntPtr handle, ref System.Threading.NativeOverlapped overlap, ref int numberOfBytesTransferred, bool wait);

		//Can Use to Purge, Abort or otherwise stop reading and writing.  No param 
		//is much like a reset.
		[DllImport("kernel32.dll")]
		public static extern int PurgeComm(IntPtr hFile, int dwFlags);

		//Simple reading.  Use this along with other functions to perform blocking, 
		//non-blocking and overlapped reads.
		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool ReadFile(
			IntPtr				file,
			[Out] byte[]		buffer,
			int					numberOfBytesToRead,
			out int				numberOfBytesRead,
			[In] ref System.Threading.NativeOverlapped		overlapped
			);

		/// <summary>
		/// Pass IntPtr.Zero as nullParam for a plain blocking read; the overlapped overload is for
		/// handles opened with FILE_FLAG_OVERLAPPED.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool ReadFile(
			IntPtr				file,
			[Out] byte[]		buffer,
			int					numberOfBytesToRead,
			out int				numberOfBytesRead,
			IntPtr				nullParam
			);

		//Use this function to set the Serial Communication parameters that win32 needs 
		//to know.  Test your timeouts to make sure they are working with blocking 
		//ReadFile & WriteFile, otherwise use overlapped I/O.
		[DllImport("kernel32.dll")]
		public static extern int SetCommTimeouts(IntPtr hFile,ref CommTimeouts lpCommTimeouts);

		//Use this function to set the communications parameters (baud, #bits etc) to the 
		//serial port.
		[DllImport("kernel32.dll")]
		public static extern int SetCommState(IntPtr hCommDev,ref DCB lpDCB);

		//Use this function to 1st determine buffer size.  The param is the size for 
		//the port driver to allocate for its buffers (in/out respectively).
		[DllImport("kernel32.dll")]
		public static extern int SetupComm(IntPtr hFile,int dwInQueue,int dwOutQueue);

		//Use this function to select the events that if one of the events occurs, (such 
		//as Break signal activation, or new data received, CTS (Clear To send) signal 
		//change, etc) that you want to know the moment it occurs.  Use WaitCommEvent to 
		//have the port driver notify you of said events.
		[DllImport("kernel32.dll")]
		public static extern int SetCommMask(IntPtr hFile, EventMasks eventMasks);

		//Use this function in conjuntion with SetCommMask, to wait for the occurrence of 
		//one of the preferably many events.
		[DllImport("kernel32.dll")]
		public static extern int WaitCommEvent(IntPtr hFile, ref EventMasks Mask, ref OVERLAPPED lpOverlap);
		/// <summary>
		/// Returns WAIT_OBJECT_0 or WAIT_TIMEOUT, typically while waiting on the event in an
		/// OVERLAPPED.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

		/// <summary>
		/// A false return with IoPending (997) as the last error means the write is still running;
		/// its byte count comes later from GetOverlappedResult.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool WriteFile(
			IntPtr				handle,
			byte[]				buffer,
			int					numberOfBytesToWrite,
			out int				numberOfBytesWritten,
			ref System.Threading.NativeOverlapped overlapped
			);

		/// <summary>
		/// Blocking write; pass IntPtr.Zero for nullParam.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError=true)]
		public static extern bool WriteFile(
			IntPtr				handle,
			byte[]				buffer,
			int					numberOfBytesToWrite,
			out int				numberOfBytesWritten,
			IntPtr				nullParam
			);
	
		#endregion

	}
	#endregion
}
