/*
 * Defines shared string constants in RtdHeaders, each equal to its own field name, and an abstract
 * adapter base that holds one XrtdSource. Subclasses supply the parsing: a single message, given
 * as bytes or as a stream, becomes an XrtdRequest, and a raw buffer becomes a collection of
 * messages. The base only stores the source given at construction and exposes it read-only.
 */
using System.IO;

namespace Privifen.Library.Communications.Xrtd.Adapters
{
	#region Semantic Definitions of the Protocol Adapters

	/// <summary>
	/// The constants are grouped by blank lines into related sets, such as the Source* and
	/// Destination* quartets; a value's text is the key itself, so changing one changes the key
	/// that users of it match.
	/// </summary>
	public class RtdHeaders
	{
		public const string Command = "Command";
		public const string Label = "Label";
		public const string Offset = "Offset";

		public const string DestinationBuffer = "DestinationBuffer";
		public const string UpdateMode = "UpdateMode";
		public const string Dimming = "Dimming";

		public const string Frame = "Frame";
		public const string Sign = "Sign";
		public const string DisplayMode = "DisplayMode";
		public const string NumberOfTimes = "NumberOfTimes";

		public const string Drive = "Drive";
		public const string Library = "Library";
		public const string Sequence = "Sequence";
		public const string Unicode = "Unicode";
		public const string TabSeparatedData = "TabSeparatedData";

		public const string SourceDrive = "SourceDrive";
		public const string SourceLibrary = "SourceLibrary";
		public const string SourceSequence = "SourceSequence";
		public const string SourceFrame = "SourceFrame";

		public const string DestinationDrive = "DestinationDrive";
		public const string DestinationLibrary = "DestinationLibrary";
		public const string DestinationSequence = "DestinationSequence";
		public const string DestinationFrame = "DestinationFrame";

		public const string DeleteExisting = "DeleteExisting";
		public const string Schedule = "Schedule";
		public const string Offsets = "Offsets";
		public const string Lengths = "Lengths";

		public const string Window = "Window";
		public const string WindowCommand = "WindowCommand";
		public const string Row = "Row";
		public const string Column = "Column";

		/// <summary>
		/// With only a private constructor, no instances can be made; the class serves purely as a
		/// holder of constants.
		/// </summary>
		private RtdHeaders() { }
	}

	/// <summary>
	/// All protocol adapters are recommended to implement INonTextProtocolAdapter or ITextProtocolAdapter.  
	/// The reason for this is the possibility to someday create dynamic adapters that talk to other clients.
	/// </summary>
	public abstract class ProtocolAdapterBase : IProtocolAdapter
	{
		/// <summary>
		/// Set once by the constructor and never reassigned in this class.
		/// </summary>
		private XrtdSource source;
        public abstract XrtdRequest ProcessMessage(byte[] message);
        public abstract XrtdRequest ProcessMessage(System.IO.Stream message);
		/// <summary>
		/// Unlike ProcessMessage, the result is a collection, so one call on a buffer can give back
		/// several messages.
		/// </summary>
		public abstract XrtdMessageCollection ProcessData(byte[] data, int bytes);

        /// <summary>
        /// The source is stored exactly as passed, with no check on it.
        /// </summary>
        public ProtocolAdapterBase(XrtdSource source)
        {
            this.source = source;
        }

		/// <summary>
		/// The field is private, so subclasses reach the source only through this getter.
		/// </summary>
		public XrtdSource Source
		{
			get
			{
				return this.source;
			}
		}
	}

	#endregion
}
