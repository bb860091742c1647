using System;
using System.IO;

namespace Privifen.Library.Communications.Xrtd.Adapters
{
	/// <summary>
	/// Adapter of the legacy RTD protocol (Protocol=rtd). It reads no messages: the legacy RTD
	/// wire format is defined nowhere in the project.
	/// </summary>
	public class LegacyRtd : ProtocolAdapterBase
	{
		/// <summary>
		/// Commands of the legacy RTD protocol; the DataView adapter sends its text as Data.
		/// </summary>
		public enum ErtdCommands
		{
			Data
		}

		public LegacyRtd(XrtdSource source)
			: base(source)
		{
		}

		public override XrtdRequest ProcessMessage(byte[] message)
		{
			throw WireFormatNotDefined();
		}

		public override XrtdRequest ProcessMessage(Stream message)
		{
			throw WireFormatNotDefined();
		}

		public override XrtdMessageCollection ProcessData(byte[] data, int bytes)
		{
			throw WireFormatNotDefined();
		}

		private static NotSupportedException WireFormatNotDefined()
		{
			return new NotSupportedException("The legacy RTD wire format is not defined.");
		}
	}
}
