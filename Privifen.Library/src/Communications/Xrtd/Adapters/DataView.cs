using System;
using System.Text;
using System.IO;

using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd.Adapters
{
	/// <summary>Protocol adapter for using the real-time data protocol to manipulate a DataView.</summary>
	public class DataView: ProtocolAdapterBase
	{
		#region Constructors

		/// <summary>
		/// Lines and Columns in the transport URI query override the 10 x 128 defaults. A missing
		/// or empty value keeps the default, and a non-numeric one throws from Convert.ToInt32.
		/// </summary>
		public DataView(XrtdSource source):
			base(source)
		{
            string linesString = XrtdSource.GetUriQueryParameters(source.Transport)["Lines"];
            if(linesString != null && linesString.Length > 0)
            {
                displayLines = Convert.ToInt32(linesString);
            }

            string columnsString = XrtdSource.GetUriQueryParameters(source.Transport)["Columns"];
            if(columnsString != null && columnsString.Length > 0)
            {
                displayColumns = Convert.ToInt32(columnsString);
            }
		}

		#endregion

		#region Methods

		public override XrtdRequest ProcessMessage(byte[] message)
		{
			MemoryStream memoryStream = new MemoryStream(message);
			return ProcessMessage(memoryStream);
		}

		/// <summary>
		/// The whole stream is treated as one packet with no STX/ETX framing, and only the first
		/// request is returned. Returns null when nothing was parsed, for example when the packet
		/// is shorter than seven bytes.
		/// </summary>
		public override XrtdRequest ProcessMessage(Stream message)
		{
			buffer.SetLength(0);			// Clear buffer just in case it is not empty
			requests.Clear();				// Make sure our requests collection is empty

			StreamTools.CopyStream(message, buffer);
			ProcessBuffer();				// Call to empty out buffer
			buffer.SetLength(0);	        // Clear buffer so we don't waste memory

			bool returnValue = FinishProcessing();
			if (returnValue)
				return (XrtdRequest) requests[0];
            
			return null;
		}
		
		/// <summary>
		/// Unlike ProcessMessage, the buffer is not cleared first, so a packet split across calls
		/// is completed by a later call. Returns null until at least one packet has ended.
		/// </summary>
		public override XrtdMessageCollection ProcessData(byte[] data, int bytes)
		{
			requests.Clear();		// Make sure our requests collection is empty
			for (int i = 0; i < bytes; i++)
			{
				ProcessByte(data[i]);
			}
		
			bool returnValue = FinishProcessing();
			if (returnValue)
				return requests;
            
			return null;
		}

		/// <summary>
		/// Every request produced by this call is stamped with the source ID.
		/// </summary>
		private bool FinishProcessing()
		{
			foreach(XrtdRequest message in requests)
			{
				message.ID = Source.ID;
			}

			return (requests.Count > 0);
		}

		#endregion

		#region Private Methods

		private bool IsStart(byte by)
		{
			return by == STX;
		}

		private bool IsEnd(byte by)
		{
			return (by == ETX) || (by == EOT);
		}

		/// <summary>
		/// Bytes before the first STX are dropped. A new STX discards any partial packet, and so
		/// does reaching maxBufferSize. ETX or EOT completes the packet.
		/// </summary>
		private void ProcessByte(byte by)
		{
			bool sync = IsStart(by);
            
			// If we had a sync byte, or our buffer is getting too big for some reason, reset our buffer.
			if (sync || buffer.Length >= maxBufferSize)
				buffer.SetLength(0);

			// Only collect bytes if we have received a sync byte.
			if (buffer.Length < 1 && sync == false)
				return;

			buffer.WriteByte(by);

			if (IsEnd(by))
			{
				// A packet whose line or column is not a number is dropped like an unknown command.
				try { ProcessBuffer(); } catch (FormatException) {}
			
				// Empty our buffer
				buffer.SetLength(0);
			}

			return;
		}

		private string ReadString(BinaryReader reader, int count)
		{
			return Encoding.ASCII.GetString(reader.ReadBytes(count));
		}

		private int ReadInt(BinaryReader reader, int count)
		{
			return Convert.ToInt32(ReadString(reader, count));
		}

		/// <summary>Get the next unique label for a WR/CL command and update the current label.</summary>
		/// <returns>The next valid label.</returns>
		private int NextLabel()
		{
			// Labels cycle from 1 to 9 and are never 0, so 9 is followed by 1.
			currentLabel++;
			if (currentLabel > 9)
				currentLabel = 1;
			return currentLabel;
		}

		/// <summary>Calculate the buffer offset given a line and column value (1-based).</summary>
		private int CalculateOffset(int line, int column)
		{
			return ((--line)*displayColumns) + (--column);
		}

		/// <summary>Handle processing the contents of the buffer.</summary>
		private void ProcessBuffer()
		{
			// Do a check for minimum length.
			if (buffer.Length < minimumCommandLength)
				return;

			// The reader is not disposed, because disposing it would close the shared buffer
			// stream.
			BinaryReader binaryReader = new BinaryReader(buffer);
			
			// Packet layout by offset: STX at 0, command at 4-5, line at 6-7, column at 8-10, then
			// text from 11 up to the terminator.
			buffer.Position = commandOffset;
			// Upper-casing lets lower-case commands match.
			string commandName = ReadString(binaryReader, commandLength).ToUpper();

			XrtdRequest request = new XrtdRequest();
			request.Method = DataMethod;
			request.Headers[RtdHeaders.Label] = NextLabel().ToString();
			request.Headers[RtdHeaders.Command] = LegacyRtd.ErtdCommands.Data.ToString();
			switch(commandName)
			{
				case(WriteTextCommand):
					if (buffer.Length < minimumWrLength)
						return;
					buffer.Position = lineNumberOffset;
					int row = ReadInt(binaryReader, lineNumberLength);
					int column = ReadInt(binaryReader, columnNumberLength);
					request.Headers[RtdHeaders.DestinationBuffer] = "0";
					request.Headers[RtdHeaders.UpdateMode] = "1";
					request.Headers[RtdHeaders.Offset] = CalculateOffset(row, column).ToString();
					request.ContentType = "dak/rtd";
					// Text length is the total minus the current position minus the terminator, so
					// a 13-byte packet leaves 13 - 11 - 1 = 1 byte.
					byte[] data = binaryReader.ReadBytes((int)(buffer.Length-buffer.Position-1));		// All of the remaining bytes excluding the ETX or EOT
					request.Body = new MemoryStream(data);
					break;
				case(ClearLineCommand):
					if (buffer.Length < minimumClLength)
						return;
					buffer.Position = lineNumberOffset;
					row = ReadInt(binaryReader, lineNumberLength);
					request.Headers[RtdHeaders.DestinationBuffer] = "0";
					request.Headers[RtdHeaders.UpdateMode] = "1";
					request.Headers[RtdHeaders.Offset] = CalculateOffset(row, 1).ToString();		// Column will always be 1 for CL
					request.ContentType = "dak/rtd";
					request.Body = new MemoryStream();
					// A cleared line is one row of spaces written from column 1.
					for(int i=0; i<displayColumns; i++) // One for each column
						request.Body.WriteByte(32); // Space
					break;
				case(ClearDisplayCommand):
					request.Headers[RtdHeaders.DestinationBuffer] = "0";
					request.Headers[RtdHeaders.UpdateMode] = "1";
					request.Headers[RtdHeaders.Offset] = "0";
					request.ContentType = "dak/rtd";
					request.Body = new MemoryStream();
					// With the defaults this writes 10 * 128 = 1280 spaces from offset 0.
					int total = displayLines * displayColumns;
					for(int i=0; i<total; i++)
						request.Body.WriteByte(32); // Space
					break;
				default:
					// This is not for us... we don't handle this command. Eat it and move on.
					return;
			}

			requests.Add(request);
		}
		#endregion

		#region Constants

		private const int defaultDisplayColumns = 128;
		private const int defaultDisplayLines = 10;

		private const int maxBufferSize = 131072;	// Definitely allows for somewhat larger Text Boards, i.e. 512x320 Pixels, with plenty of room to spare

		private const int commandOffset = 4;		// Offset from beginning of packet to command
		private const int lineNumberOffset = 6;		// Offset from the beginning of the packet to the line number (row)
		private const int columnNumberOffset = 8;	// Offset from the beginning of the packet to the column number (bytes)

		private const int commandLength = 2;		// Length of the command in bytes
		private const int lineNumberLength = 2;		// Length of the line number so we know when to stop reading
		private const int columnNumberLength = 3;	// Length of the column number so we know when to stop reading

		private const int minimumCommandLength = 7; // At a minimum, this will contain STX, sender, receiver, two command bytes, and either ETX or EOT
		private const int minimumWrLength = 13;		// At a minimum, this will contain STX, sender, receiver, two command bytes, two line bytes, three column bytes, at least 1 text byte, and either ETX or EOT
		private const int minimumClLength = 9;		// At a minimum, this will contain STX, sender, receiver, two command bytes, two line bytes, and either ETX or EOT

		private const byte STX = 0x02;
		private const byte ETX = 0x03;
		private const byte EOT = 0x04;

		private const string WriteTextCommand = "WR";		// Write Text command
		private const string ClearLineCommand = "CL";		// Clear Line command
		private const string ClearDisplayCommand = "CD";	// Clear Display

		public const string DataMethod = "RTD::DATA";		// Method used in an XrtdRequest for data

		#endregion

		#region Fields/Properties

		private int currentLabel = 0;
		private MemoryStream buffer = new MemoryStream();
		private int displayColumns = defaultDisplayColumns;
		private int displayLines = defaultDisplayLines;
	
		/// <summary>Collection used to hold our full XrtdRequests.</summary>
		private XrtdMessageCollection requests = new XrtdMessageCollection();

		#endregion
	}
}
