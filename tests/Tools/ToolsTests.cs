/*
 * Checks the shared tools one at a time, with each test driving a utility through a short
 * lifecycle and asserting what it can observe. Some tests change machine state:
 * MachineConfiguration writes under HKEY_LOCAL_MACHINE and one test deletes that key, and
 * EventLogUtility writes to the event log and to a file, so the run needs rights to those
 * resources. Timing checks compare readings with each other instead of with fixed durations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using Privifen.Library.Tools;
using Privifen.Library.Tools.Persistence;
using Privifen.Library.Xml;
using Xunit;

namespace Privifen.Tests.Tools
{
	public class ToolsTests
	{
		[Fact]
		public void PerformanceTimerMeasuresInOneUnitAndRestartsOnTrace()
		{
			PerformanceTimer whole = new PerformanceTimer("whole");
			PerformanceTimer timer = new PerformanceTimer("test");
			Thread.Sleep(60);
			// Each read measures from the same start, a little later than the one before it.
			long ticks = timer.Stop();
			double seconds = timer.StopTime();
			long ms = timer.StopMS();
			long microseconds = timer.StopMicroseconds();
			// Each reading comes after the one before, so seconds covers at least ticks divided by
			// Frequency, and so on down to microseconds; whole started first, so it covers at
			// least as much.
			Assert.True(seconds >= (double)ticks / PerformanceTimer.Frequency);
			Assert.True(ms >= (long)(seconds * 1000));
			Assert.True(microseconds >= ms * 1000);
			Assert.True(whole.StopTime() >= microseconds / 1000000.0);

			// Traced with a reset, the timer measures only what comes after the trace.
			timer.TraceTime("traced");
			Thread.Sleep(60);
			double afterTrace = timer.StopTime();
			// TraceTime restarted timer, so afterTrace counts only the second sleep, while whole,
			// never reset, spans both intervals.
			Assert.True(whole.StopTime() >= seconds + afterTrace);
		}

		[Fact]
		public void QueuedExecutionThreadRunsItemsInOrderUntilStopped()
		{
			List<object> done = new List<object>();
			ManualResetEvent finished = new ManualResetEvent(false);
			// The callback runs on the worker thread, so done is locked, and item 3 sets the
			// event; the five-second wait keeps a stuck worker from hanging the test.
			QueuedExecutionThread worker = new QueuedExecutionThread(item => { lock (done) done.Add(item); if ((int)item == 3) finished.Set(); });
			// Queue throws InvalidOperationException until Start has been called.
			Assert.Throws<InvalidOperationException>(() => worker.Queue(0));
			worker.Start();
			worker.Queue(1);
			worker.Queue(2);
			worker.Queue(3);
			Assert.True(finished.WaitOne(5000));
			Assert.Equal(new object[] { 1, 2, 3 }, done);
			Assert.True(worker.IsStarted);
			// Dispose stops the worker, and IsStarted turns false.
			worker.Dispose();
			Assert.False(worker.IsStarted);
		}

		[Fact]
		public void UrlToolsTellUrlsFromFiles()
		{
			// IsUrl wants a scheme before ://, so a drive path and a bare :// are not URLs;
			// IsHttpUrl ignores case but rejects https.
			Assert.True(UrlTools.IsUrl("tcp://host:80/"));
			Assert.False(UrlTools.IsUrl("c:\\data\\file.xml"));
			Assert.False(UrlTools.IsUrl("://host"));
			Assert.True(UrlTools.IsHttpUrl("HTTP://host/"));
			Assert.False(UrlTools.IsHttpUrl("https://host/"));
		}

		[Fact]
		public void WaitCursorSetsAndRestoresTheCursor()
		{
			Cursor.Current = Cursors.IBeam;
			// WaitCursor shows the wait cursor while it lives and puts back the previous cursor on
			// Dispose.
			using (new WaitCursor())
			{
				Assert.Equal(Cursors.WaitCursor, Cursor.Current);
			}
			Assert.Equal(Cursors.IBeam, Cursor.Current);
		}

		[Fact]
		public void MachineConfigurationCreatesAndKeepsItsIdentity()
		{
			MachineConfiguration first = new MachineConfiguration();
			// Load creates a MachineId and Name when none exist and writes them both to the XML
			// file at PersistPath and to a registry value.
			first.Load();
			Assert.NotEqual(Guid.Empty, first.MachineId);
			Assert.NotEqual("", first.Name);
			Assert.True(File.Exists(first.PersistPath));
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Privifen\Common\MachineProperties"))
			{
				Assert.Equal(first.MachineId.ToString(), key.GetValue(MachineConfiguration.MachineIdValueName));
			}

			// Without the registry backup, the XML file keeps the identity; Load puts the backup back.
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\Privifen\Common\MachineProperties");
			MachineConfiguration second = new MachineConfiguration();
			second.Load();
			Assert.Equal(first.MachineId, second.MachineId);
			Assert.Equal(first.Name, second.Name);
			Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"Software\Privifen\Common\MachineProperties"));
		}

		private class Settings : NamedValueXmlHandler
		{
			/// <summary>
			/// Path is a field, so each test can point the handler at its own temp file.
			/// </summary>
			public string Path;
			public override string PersistPath { get { return Path; } }
			public override string RootElementName { get { return "Root"; } }
			public override string ConfigElementName { get { return "Settings"; } }
		}

		[Fact]
		public void NamedValueXmlHandlerSavesAndLoadsItems()
		{
			using (TempFolder folder = new TempFolder())
			{
				Settings settings = new Settings { Path = folder.File("settings.xml") };
				settings.Items["Colour"] = "Red";
				settings.Items["Size"] = "4";
				// Save writes each item as an element named by its key under Root/Settings, and
				// Load reads the elements back into Items.
				settings.Save();
				XmlDocument saved = new XmlDocument();
				saved.Load(settings.Path);
				Assert.Equal("Red", saved.SelectSingleNode("/Root/Settings/Colour").InnerText);

				Settings loaded = new Settings { Path = settings.Path };
				loaded.Load();
				Assert.Equal("Red", loaded.Items["Colour"]);
				Assert.Equal("4", loaded.Items["Size"]);
			}
		}

		[Fact]
		public void EventLogUtilityWritesToTheEventLogAndToItsFile()
		{
			LocalEventLog.Use();
			Assert.True(EventLogUtility.WriteEntry(new InvalidOperationException("tools-test-failure")));
			Assert.Contains(LocalEventLog.Entries(), entry => entry.Contains("tools-test-failure"));

			using (TempFolder folder = new TempFolder())
			{
				// LogFile and LogToFile are static, so the finally block turns file logging off
				// again before the temp folder is deleted.
				EventLogUtility.LogFile = folder.File("log.txt");
				EventLogUtility.LogToFile = true;
				try
				{
					Assert.True(EventLogUtility.WriteEntry("tools-test-message", EventLogEntryType.Warning));
				}
				finally
				{
					EventLogUtility.LogToFile = false;
				}
				string text = File.ReadAllText(EventLogUtility.LogFile);
				Assert.Contains("Warning", text);
				Assert.Contains("tools-test-message", text);
			}
		}

		[Fact]
		public void SingleInstanceSeesASecondInstanceUntilReleased()
		{
			string id = Guid.NewGuid().ToString();
			// The first instance sees no other one; after Release the id is free again, so next
			// sees none either, while an instance made while next holds the id reports Exists.
			SingleInstance first = new SingleInstance(id);
			Assert.False(first.Exists);
			first.Release();
			SingleInstance next = new SingleInstance(id);
			Assert.False(next.Exists);
			Assert.True(new SingleInstance(id).Exists);
			next.Release();
		}

		public class Item { public string Name; }
		public class Shape { }
		public class Circle : Shape { public int Radius; }

		[Fact]
		public void XmlSerializerCacheKeepsOneSerializerPerWhatItIsBuiltFrom()
		{
			// Serializers are cached by type: the same type returns the same instance and another
			// type a different one.
			XmlSerializer serializer = XmlSerializerCache.GetXmlSerializer(typeof(Item));
			Assert.Same(serializer, XmlSerializerCache.GetXmlSerializer(typeof(Item)));
			Assert.NotSame(serializer, XmlSerializerCache.GetXmlSerializer(typeof(ToolsTests)));
			StringWriter writer = new StringWriter();
			serializer.Serialize(writer, new Item { Name = "x" });
			Assert.Contains("<Name>x</Name>", writer.ToString());

			// Extra types and namespaces make serializers of their own.
			XmlSerializerCache.GetXmlSerializer(typeof(Shape));
			// Built with Circle as an extra type, this serializer is cached apart from the plain
			// Shape one and can write a Circle.
			XmlSerializer shapes = XmlSerializerCache.GetXmlSerializer(typeof(Shape), new[] { typeof(Circle) });
			Assert.Same(shapes, XmlSerializerCache.GetXmlSerializer(typeof(Shape), new[] { typeof(Circle) }));
			writer = new StringWriter();
			shapes.Serialize(writer, new Circle { Radius = 2 });
			Assert.Contains("<Radius>2</Radius>", writer.ToString());
			// Each default namespace gets its own serializer, so the second one writes urn:second
			// instead of reusing the first.
			XmlSerializerCache.GetXmlSerializer(typeof(Item), "urn:first");
			writer = new StringWriter();
			XmlSerializerCache.GetXmlSerializer(typeof(Item), "urn:second").Serialize(writer, new Item { Name = "y" });
			Assert.Contains("urn:second", writer.ToString());
		}
	}
}
