using System;
using System.IO;
using System.Linq;

namespace Privifen.Tests
{
	/// <summary>Points Mono's event log of this process and of the processes it starts at one folder.</summary>
	public static class LocalEventLog
	{
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "privifen-eventlog-" + Guid.NewGuid().ToString("N"));

		static LocalEventLog()
		{
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Folder);
		}

		public static void Use() { }

		/// <summary>Every entry written so far, as the text of its file.</summary>
		public static string[] Entries()
		{
			return Directory.GetFiles(Folder, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
		}
	}
}
