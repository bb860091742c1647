using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Stops all running processes that were started from a given executable.
	/// </summary>
	public class ProcessStopper
	{
		[DllImport("kernel32.dll", EntryPoint = "GetLongPathName", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern uint GetLongPathName(string lpszShortPath, [Out] StringBuilder lpszLongPath, uint cchBuffer);

		[DllImport("libc", SetLastError = true)]
		private static extern int readlink(string path, byte[] buffer, int size);

		private ProcessStopper() {}

		/// <summary>
		/// Stops every process whose executable is the given file.
		/// </summary>
		/// <param name="filePath">Full path to the executable.</param>
		/// <returns>The number of processes that could not be stopped.</returns>
		public static int Stop(string filePath)
		{
			// Zero is also returned when the process list cannot be read.
			int failedCount = 0;
			Process[] processes = GetSystemProcesses();
			if(processes == null)
				return failedCount;

			// Off Windows, this process's main module is the runtime that managed programs run in.
			string runtimePath;
			using(Process currentProcess = Process.GetCurrentProcess())
				runtimePath = currentProcess.MainModule.FileName;

			foreach(Process process in processes)
			{
				string processFilePath = GetProcessFilePath(process, runtimePath);
				// Processes whose main module cannot be read give a null path and are never
				// matched.
				if(PathsEqual(processFilePath, filePath) && !StopProcess(process))
					failedCount++;
				process.Dispose();
			}

			return failedCount;
		}

		private static Process[] GetSystemProcesses()
		{
			try{
				return Process.GetProcesses();
			}
			catch{
				return null;
			}
		}

		private static string GetProcessFilePath(Process process, string runtimePath)
		{
			try{
				string filePath = process.MainModule.FileName;
				// Off Windows, the main module of a managed program is the runtime: the program is
				// the first assembly named on its command line, taken from its working folder.
				if(Environment.OSVersion.Platform == PlatformID.Win32NT || filePath != runtimePath)
					return filePath;
				string procFolder = "/proc/" + process.Id;
				string program = File.ReadAllText(procFolder + "/cmdline").Split('\0').Skip(1).First(arg => !arg.StartsWith("-"));
				byte[] workingFolder = new byte[4096];
				int length = readlink(procFolder + "/cwd", workingFolder, workingFolder.Length);
				return Path.Combine(Encoding.UTF8.GetString(workingFolder, 0, length), program);
			}
			catch{
				return null;
			}
		}

		private static bool StopProcess(Process process)
		{
			if(StopNicely(process))
				return true;
			return StopViolently(process);
		}

		/// <summary>
		/// Asks the main window to close before falling back to Kill.
		/// </summary>
		private static bool StopNicely(Process process)
		{
			try{
				if(process.HasExited)
					return true;
				process.CloseMainWindow();
				return WaitForExit(process);
			}
			catch{
				return false;
			}
		}

		private static bool StopViolently(Process process)
		{
			try{
				process.Kill();
				return WaitForExit(process);
			}
			catch{
				return false;
			}
		}

		/// <summary>
		/// Waits up to 30 seconds, pausing 5 seconds more after an exit within that time. A process
		/// still running counts as not stopped.
		/// </summary>
		private static bool WaitForExit(Process process)
		{
			// Off Windows, Mono answers for a process that this one did not start that it is
			// still running: it has exited once its id is gone.
			if(Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				string procFolder = "/proc/" + process.Id;
				for(int waited = 0; waited < 30000 && Directory.Exists(procFolder); waited += 100)
					Thread.Sleep(100);
				return !Directory.Exists(procFolder);
			}
			if(!process.HasExited)
				if(process.WaitForExit(30000))
					Thread.Sleep(5000);
			return process.HasExited;
		}

		/// <summary>
		/// Both files must exist. Full long forms are compared without case, so relative paths, 8.3
		/// short names and different casing of the same file match.
		/// </summary>
		private static bool PathsEqual(string filePath1, string filePath2)
		{
			if(filePath1 == null || filePath2 == null)
				return false;
			if(!File.Exists(filePath1) || !File.Exists(filePath2))
				return false;

			string fullPath1 = Path.GetFullPath(filePath1);
			string fullPath2 = Path.GetFullPath(filePath2);
			string longPath1 = GetLongPathName(fullPath1);
			string longPath2 = GetLongPathName(fullPath2);
			return String.Compare(longPath1, longPath2, true) == 0;
		}

		/// <summary>
		/// Converts a path to its long form.
		/// </summary>
		/// <param name="shortName">The path to convert.</param>
		/// <returns>The long form of the path.</returns>
		public static string GetLongPathName(string shortName)
		{
			// Where kernel32 is not there, there are no short names and the path stays as it is.
			if(Environment.OSVersion.Platform != PlatformID.Win32NT)
				return shortName;
			// Fixed 256-character buffer; the API's return value is not checked.
			StringBuilder longNameBuffer = new StringBuilder(256);
			uint bufferSize = (uint)longNameBuffer.Capacity;
			GetLongPathName(shortName, longNameBuffer, bufferSize);
			return longNameBuffer.ToString();
		}
	}
}
