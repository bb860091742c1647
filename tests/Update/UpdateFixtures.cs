using System;
using System.CodeDom.Compiler;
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
		/// version and its arguments to ran.txt beside itself.
		/// </summary>
		public static void Compile(string path, string version)
		{
			string source =
				"[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]\n" +
				"class Client { static void Main(string[] args) {\n" +
				"  string folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);\n" +
				"  System.IO.File.WriteAllText(System.IO.Path.Combine(folder, \"ran.txt\"), \"" + version + " \" + string.Join(\" \", args));\n" +
				"} }\n";
			CompilerParameters parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = path };
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
				if (results.Errors.HasErrors)
					throw new InvalidOperationException(string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ToString())));
			}
		}
	}
}
