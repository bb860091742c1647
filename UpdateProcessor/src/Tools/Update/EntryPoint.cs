using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace Privifen.Library.Tools.Update
{
	internal sealed class EntryPoint 
	{
		private static CommandLineArgs commandLineArgs;
		// Held for the whole run, so its mutex is not collected while this updater works.
		private static SingleInstance singleInstance;
		#region Main()
		[STAThread]
		public static void Main(string[] args)
		{
			// Kept here as well, since a failure before UpdateProcessor.Create has no processor to
			// hold it.
			UpdateError updateError = UpdateError.InternalFailure;
			try{
				// A second updater exits with ConcurrencyError before arguments are parsed or the
				// client is stopped.
				if(GetIsAnotherUpdateProcessorRunning())
					throw new UpdateException(UpdateError.ConcurrencyError);

				Thread.CurrentThread.Name = "Main Thread";

				commandLineArgs = CommandLineArgs.Parse(args);

				UpdateProcessor.Create();

				ProgressForm progressForm = new ProgressForm();
				progressForm.ShowInTaskbar = false;
				// Modal. The form starts the update in OnLoad, and this call blocks until the form
				// closes.
				progressForm.ShowDialog();
			}
			catch(UpdateException e) {
				updateError = e.UpdateError;
				if(UpdateProcessor.Instance != null)
					UpdateProcessor.Instance.UpdateError = e.UpdateError;
			}
			catch{ 
				if(UpdateProcessor.Instance != null)
					UpdateProcessor.Instance.UpdateError = UpdateError.InternalFailure;
			}
			finally{
				// The results file is deleted whatever the outcome.
				if(CommandLineArgs != null && File.Exists(CommandLineArgs.DownloadResultsPath)){
					File.Delete(CommandLineArgs.DownloadResultsPath);
				}

				try{
					if(UpdateProcessor.Instance != null)
						updateError = UpdateProcessor.Instance.UpdateError;
					// Success is logged with event id 1 and failure with id 0. Logging errors are
					// swallowed.
					if(updateError == UpdateError.Success){
						String logMessage = "Automatic software update successful.";
						System.Diagnostics.EventLog.WriteEntry("Privifen.VNet.Player",
							logMessage,System.Diagnostics.EventLogEntryType.Information,1);
					}
					else{
						String logMessage = "Automatic software update failed.\n" +
							updateError.ToString();
						System.Diagnostics.EventLog.WriteEntry("Privifen.VNet.Player",
							logMessage,System.Diagnostics.EventLogEntryType.Warning,0);
					}

				}catch{}
			}
		}

		public static CommandLineArgs CommandLineArgs
		{
			get { return commandLineArgs; }
		}


		private static bool GetIsAnotherUpdateProcessorRunning()
		{
			// Every copy of the updater uses this mutex name. Changing it would let copies with
			// different names run together.
			string uniqueId = "{5465E317-102B-4ffe-8C8B-63738D3CB4B3}";
			singleInstance = new SingleInstance(uniqueId);
			return singleInstance.Exists;
		}

		// Prevent meaningless instantiation of this class by declaring a 
		// private constructor.
		private EntryPoint() {} 
		#endregion
	}
}
