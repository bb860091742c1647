using System;
using System.IO;

#if TRACE
internal class LogTrace
{
	static string traceFile = @"C:\Rs232Log.txt";
	private LogTrace() {}
	
	public static void WriteLine(string message,string location)
	{
		string info = String.Format("{0} ({1})\r\n{2}\r\n",
			DateTime.Now,
			location,
			message);

		System.Diagnostics.Trace.WriteLine(info);
		
		WriteToPumpHandleTraceFile(info);
	}
	
	private static void WriteToPumpHandleTraceFile(string message)
	{
		try
		{
			if (!File.Exists(traceFile))
				return;
			
			using (Stream stream = new FileStream(traceFile, FileMode.Append, FileAccess.Write))
			{
				StreamWriter writer = new StreamWriter(stream);
				writer.WriteLine(message);
				writer.Flush();
				stream.Close();
			}
		}
		catch {}
	}
}
#endif
