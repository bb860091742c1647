using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Privifen.Tests.Update
{
	public class UpdateProcessorTests
	{
		internal static readonly string ExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateProcessor.exe");

		internal static Process Start(params string[] args)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + ExePath + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
			start.UseShellExecute = false;
			return Process.Start(start);
		}

		[Fact]
		public void WrongArgumentCountEndsAtOnceWithoutAWindow()
		{
			using (Process process = Start("only-one"))
			{
				Assert.True(process.WaitForExit(30000));
			}
		}
	}
}
