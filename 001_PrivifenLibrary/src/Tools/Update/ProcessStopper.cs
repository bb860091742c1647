namespace Privifen.Library.Tools.Update
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Text;
  using System.Threading;

  /// <summary>
  /// Stops running processes.
  /// </summary>
  public class ProcessStopper
  {
    #region Declarations

    [ DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "GetLongPathName" ) ]
    static extern uint GetLongPathName( string lpszShortPath, [Out] StringBuilder lpszLongPath, uint cchBuffer );

    #endregion

    #region Constructors

    private ProcessStopper()
    {
    }

    #endregion

    #region Public

    /// <summary>
    /// Stops all running processes using the passed file path.
    /// Returns the number of processes that could not be stopped.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static int Stop(string filePath)
    {
      // Processes whose module path cannot be read, e.g. access denied or already exited, are
      // skipped and not counted as failures.
      int failedStops = 0;

      Process[] processes = GetSystemProcesses();
      if (processes == null)
      {
        // Failing to list processes returns 0, the same as when nothing matched.
        return failedStops;
      }

      foreach (Process process in processes)
      {
        string currentFilePath = GetProcessFilePath(process);
        if (PathsEqual(currentFilePath, filePath))
        {
          if (!StopProcess(process))
          {
            failedStops++;
          }
        }
      }

      return failedStops;
    }

    #endregion

    #region Private

    /// <summary>
    /// Safely gets all processes (ignores exceptions). Returns null if can't
    /// get processes.
    /// </summary>
    /// <returns></returns>
    private static Process[] GetSystemProcesses()
    {
      try
      {
        return Process.GetProcesses();
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Safely gets the file path for a process. Ignores exceptions. Returns null if it fails.
    /// </summary>
    /// <param name="process"></param>
    /// <returns></returns>
    private static string GetProcessFilePath(Process process)
    {
      try
      {
        return process.MainModule.FileName;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Stops the passed process. Returns true if stopped, false otherwise.
    /// </summary>
    /// <param name="process"></param>
    /// <returns></returns>
    private static bool StopProcess(Process process)
    {
      // Kill is used only when the close request did not end the process within the wait.
      if (StopNicely(process))
      {
        return true;
      }

      return StopViolently(process);
    }

    private static bool StopNicely(Process process)
    {
      try
      {
        if (process.HasExited)
        {
          return true;
        }

        // This only requests a close; a process with no main window ignores it, so it costs the
        // full 30-second wait before Kill.
        process.CloseMainWindow();

        return WaitForExit(process);
      }
      catch
      {
        return false;
      }
    }

    private static bool StopViolently(Process process)
    {
      try
      {
        process.Kill();

        return WaitForExit(process);
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Worst case per process is 30 s for the close, then 30 s after Kill, plus 5 s after a
    /// successful exit.
    /// </summary>
    private static bool WaitForExit(Process process)
    {
      if (!process.HasExited)
      {
        const int thirtySeconds = 30000;

        bool exited = process.WaitForExit(thirtySeconds);
        if (exited)
        {
          // give slow win32 a chance to catch up
          Thread.Sleep(5000); // 5 sec
        }
      }

      return process.HasExited;
    }

    /// <summary>
    /// Determines if the two paths are equal, even if they have different formatting.
    /// </summary>
    /// <param name="filePath1"></param>
    /// <param name="filePath2"></param>
    /// <returns></returns>
    private static bool PathsEqual(string filePath1, string filePath2)
    {
      // A null path comes from a process whose module could not be read.
      if (filePath1 == null || filePath2 == null)
      {
        return false;
      }

      // this is not a case where file is being updated
      if (!File.Exists(filePath1) || !File.Exists(filePath2))
      {
        return false;
      }

      string full1 = Path.GetFullPath(filePath1);
      string full2 = Path.GetFullPath(filePath2);

      // Expanding to long names lets an 8.3 path such as "C:\PROGRA~1\App.exe" match "C:\Program
      // Files\App.exe".
      string long1 = GetLongPathName(full1);
      string long2 = GetLongPathName(full2);

      // Windows paths are compared ignoring case.
      return (String.Compare(long1, long2, true) == 0);
    }

    public static string GetLongPathName(string shortName)
    {
      StringBuilder longName = new StringBuilder(256);
      uint bufferSize = (uint) longName.Capacity;
      GetLongPathName(shortName, longName, bufferSize);

      return longName.ToString();
    }
    #endregion
  }
}
