using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Privifen.Library.Tools.Update;

namespace Privifen.Tests.Update
{
	/// <summary>An update service proxy of the test's own that serves the files of a folder.</summary>
	public class FolderUpdateService : IUpdateServiceProxy, IDownloadServiceProxy
	{
		public string Url { get; set; }
		public string Version = "2.0.0.0";
		public string Folder;
		public string[] Files = new string[0];
		public int StartSessionCalls;

		public string GetCurrentVersion() { return Version; }

		public string[] GetUpdateFileList() { return Files; }

		public void DownloadUpdate(string request, string localFilePath)
		{
			File.Copy(Path.Combine(Folder, request), localFilePath);
		}

		// Called by BatchDownloader after a failed attempt, when the proxy has it.
		public void StartSession() { StartSessionCalls++; }
	}

	public static class ClientExe
	{
		private static System.Windows.Forms.Control display;

		/// <summary>
		/// Xvfb resets when its last client leaves, and an update program that connects just then
		/// finds no display: the test process keeps a connection of its own open.
		/// </summary>
		public static void HoldDisplay()
		{
			if (display == null)
				display = new System.Windows.Forms.Control();
		}

		/// <summary>
		/// Compiles a small client program of the given file version. When run, it writes its
		/// version and its arguments to ran.txt beside itself, then runs until it is stopped or
		/// its folder is gone (a minute at most).
		/// </summary>
		public static void Compile(string path, string version)
		{
			Compile(path, version,
				"  System.IO.File.WriteAllText(System.IO.Path.Combine(folder, \"ran.txt\"), \"" + version + " \" + string.Join(\" \", args));\n" +
				"  for (int i = 0; i < 600 && System.IO.Directory.Exists(folder); i++) System.Threading.Thread.Sleep(100);\n");
		}

		/// <summary>A client program of the given file version whose Main runs the given code, with its folder in folder.</summary>
		public static void Compile(string path, string version, string main, string types = "", params string[] references)
		{
			string source =
				"[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]\n" + types +
				"class Client { static void Main(string[] args) {\n" +
				"  string folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);\n" +
				main + "} }\n";
			CompilerParameters parameters = new CompilerParameters(references) { GenerateExecutable = true, OutputAssembly = path };
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
				if (results.Errors.HasErrors)
					throw new InvalidOperationException(string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ToString())));
			}
		}

		/// <summary>Starts a client under Mono, named by its full path or from its folder, and waits until it runs.</summary>
		public static Process Start(string path, bool fromItsFolder)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", fromItsFolder ? Path.GetFileName(path) : "\"" + path + "\"") { UseShellExecute = false };
			if (fromItsFolder)
				start.WorkingDirectory = Path.GetDirectoryName(path);
			Process client = Process.Start(start);
			string ran = Path.Combine(Path.GetDirectoryName(path), "ran.txt");
			UpdaterTests.WaitForFile(ran);
			File.Delete(ran);
			return client;
		}
	}
}
