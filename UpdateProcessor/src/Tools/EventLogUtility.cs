using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Privifen.Library.Tools
{
	/// <summary>
	/// This class makes logging simple by providing static methods that can be called from 
	/// anywhere. It uses the entry assembly to determine the name of the application and will
	/// encapsulate both the method and class the logging method is called from.
	/// </summary>
	public class EventLogUtility
	{
		private const string defaultLogFile = "EventLogUtility.txt";
		/// <summary>
		/// When true, entries are appended to LogFile instead of the event log. A relative LogFile
		/// resolves against the working directory.
		/// </summary>
		public static bool LogToFile = false;
		private static string logFile = defaultLogFile;
		private static readonly CompareInfo compareInfo = 
			CultureInfo.CurrentCulture.CompareInfo;

		public EventLogUtility()
		{
		}

		public static string LogFile
		{
			get { return logFile; }
			set { logFile = value; }
		}

		public static bool WriteEntry(Exception e)
		{
			return WriteEntry(e, EventLogEntryType.Error);
		}

		public static bool WriteEntry(Exception e, EventLogEntryType type)
		{
			return WriteEntry(e.ToString(), type);
		}

		/// <summary>
		/// Never throws. It returns false if the entry could not be written.
		/// </summary>
		public static bool WriteEntry(string message, EventLogEntryType type)
		{
			try{
				return DoWriteEntry(message, type);
			}
			catch{
				return false;
			}
		}

		private static bool DoWriteEntry(string message, EventLogEntryType type)
		{
			try{
				// The entry assembly name is the event source. EventLog.WriteEntry registers a
				// missing source, which needs administrative rights, and a failure returns false.
				string assemblyName = GetAssemblyName();			
					
				if(LogToFile)
					AppendToFile(assemblyName, message, type);
				else{
					string formattedMessage = string.Format("{0}\n\n Location:\n{1}", message, GetLocation());					
					EventLog.WriteEntry(assemblyName, formattedMessage, type);
				}

				return true;
			}
			catch{
				return false;
			}
		}

		private static void AppendToFile(string source, string message, EventLogEntryType type)
		{
			FileStream fs = null;
			StreamWriter writer = null;

			try{
				// FileShare.None makes a concurrent writer fail, and WriteEntry then returns
				// false.
				fs = File.Open(LogFile, FileMode.Append, FileAccess.Write, FileShare.None);

				writer = new StreamWriter(fs);
			 
				// Formatting
				string logTrace = String.Empty;
				// Only errors include a stack trace.
				if(type == EventLogEntryType.Error)
				{
					StackTrace st = new StackTrace(true);
					logTrace = st.ToString() + "\t";
				}
											
				writer.WriteLine("{0} : {1}\r\n\t{2}\r\n\t{3}\r\n\t{4}Thread: {5}\t\t\t\t\t\t{6}\r\n\r\n", 
					type.ToString(), source, GetLocation(), message, 
					logTrace, Thread.CurrentThread.GetHashCode().ToString(), DateTime.Now.ToString()
					);
			}
			finally{
				if(writer != null)
					writer.Close();													
				if(fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Gets the name of the entry executable to use as the source in the 
		/// event log.
		/// </summary>
		/// <returns>If the main executable can not be determined the default
		/// "Privifen.Library" is returned.</returns>
		private static string GetAssemblyName()
		{
			Assembly assembly = Assembly.GetEntryAssembly();

			// GetEntryAssembly is null when no managed entry assembly exists, such as under an
			// unmanaged host.
			if(assembly == null)
				return "Privifen.Library";
			
			return assembly.GetName().Name;
		}

		/// <summary>
		/// Get the stack frame that contains the method that called the log file
		/// utilty by navigating up the call stack until a method that is not a logging
		/// utility is found.
		/// </summary>
		/// <returns>The StackFrame that has the calling method.</returns>
		private static StackFrame GetCallingStackFrame()
		{
			StackTrace trace = new StackTrace(true);
			
			int currentFrameIndex = 0;
			StackFrame frame = trace.GetFrame(currentFrameIndex);
	
			// Skips frames of this class and of any method whose name contains "debug" in any
			// case. For example, a call through Foo.DebugLog from Foo.Run is reported as Foo.Run.
			while((frame.GetMethod().DeclaringType == typeof(EventLogUtility)) || 
				compareInfo.IndexOf(frame.GetMethod().Name, "debug", CompareOptions.IgnoreCase) >= 0)
			{
				currentFrameIndex++;
				frame = trace.GetFrame(currentFrameIndex);
			}
			
			return frame;
		}
		
		/// <summary>
		/// Generates a location string for the logging utility from the method and class
		/// that called the logging utility.
		/// </summary>
		/// <returns>A string that has the calling class and method DeclaringClass.CallingMethod format.</returns>
		private static string GetLocation()
		{   	
			return GetLocation(GetCallingStackFrame());
		}

		private static string GetLocation(StackFrame frame)
		{
			MethodBase method = frame.GetMethod();
			
			string methodName = method.Name;
			string className;
			
			// Global methods have no declaring type.
			if(method.DeclaringType != null)
				className = method.DeclaringType.FullName;
			else
				className = "_global";

			return string.Format("{0}.{1}", className, methodName);
		}
	}
}
