using System;
using System.IO;

namespace Privifen.Library.Communications.Xrtd.Adapters
{
	/// <summary>
	/// Adapter of the legacy RTD protocol (Protocol=rtd). The legacy RTD wire format is not part
	/// of this code, so its messages are not read here.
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
			throw NotPartOfThisCode();
		}

		public override XrtdRequest ProcessMessage(Stream message)
		{
			throw NotPartOfThisCode();
		}

		public override XrtdMessageCollection ProcessData(byte[] data, int bytes)
		{
			throw NotPartOfThisCode();
		}

		private static NotSupportedException NotPartOfThisCode()
		{
			return new NotSupportedException("The legacy RTD wire format is not part of this code.");
		}
	}
}
