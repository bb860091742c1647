/*
 * Gives each test a private scratch folder, so tests never see each other's files and one Dispose
 * removes them all.
 */
using System;
using System.IO;

namespace Privifen.Tests
{
	/// <summary>A fresh folder under the temp folder, deleted on Dispose.</summary>
	public sealed class TempFolder : IDisposable
	{
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "privifen-" + Guid.NewGuid().ToString("N"));

		public TempFolder()
		{
			Directory.CreateDirectory(Path);
		}

		public string File(string name, string text = null)
		{
			string path = System.IO.Path.Combine(Path, name);
			// Without text only the path is built, which leaves callers to create the file
			// themselves.
			if (text != null)
				System.IO.File.WriteAllText(path, text);
			return path;
		}

		public void Dispose()
		{
			// Deletion is best effort: an IOException, such as one raised by a file still open, is
			// swallowed so Dispose never fails a test.
			try { Directory.Delete(Path, true); } catch (IOException) { }
		}
	}
}
