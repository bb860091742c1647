using System.IO;

namespace Privifen.Library.Tools
{
	/// <summary>
	/// Stream helpers of the XRTD messages and transports.
	/// </summary>
	public sealed class StreamTools
	{
		private StreamTools() {}

		/// <summary>
		/// Copies the whole of source to destination. Callers hand in streams that they have just
		/// written, so a seekable source is copied from its start.
		/// </summary>
		public static void CopyStream(Stream source, Stream destination)
		{
			if (source.CanSeek)
				source.Position = 0;
			source.CopyTo(destination);
		}

		/// <summary>
		/// All the bytes written to the stream, wherever its position stands.
		/// </summary>
		public static byte[] GetBytes(MemoryStream stream)
		{
			return stream.ToArray();
		}
	}
}
