using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Privifen.Library.Tools.Update
{
    /// <summary>
    /// Summary description for EntryPoint.
    /// </summary>
    internal sealed class EntryPoint
    {
        private static CommandLineArgs commandLineArgs;

        private EntryPoint()
        {
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Check for the other instance of update processor.
                // Our method of failing if another instance exists
                // is a good old fashioned exception.

                if (GetIsAnotherUpdateProcessorRunning())
                {
                    throw new UpdateException(UpdateError.ConcurrencyError);
                }

                // A thread's name can only be set once.
                Thread.CurrentThread.Name = "Main Thread";

                // Parse the Command Line arguments
                commandLineArgs = CommandLineArgs.Parse(args);

                // Create the Update Processor
                UpdateProcessor updateProcessor = UpdateProcessor.Create();

                // Launch the client interface
                ProgressForm progressForm = new ProgressForm();
                progressForm.ShowInTaskbar = false;
                // ShowDialog blocks until the form closes, and the update runs while it is open.
                progressForm.ShowDialog();
            }
            catch (UpdateException ue)
            {
                // Known failures keep their own error code; any other exception is recorded as
                // InternalFailure.
                UpdateProcessor.Instance.UpdateError = ue.UpdateError;
            }
            catch
            {
                UpdateProcessor.Instance.UpdateError = UpdateError.InternalFailure;
            }
            finally
            {
                // Cleanup the Download Results file
                if (CommandLineArgs != null && File.Exists(CommandLineArgs.DownloadResultsPath))
                {
                    File.Delete(CommandLineArgs.DownloadResultsPath);
                }

                // Log the Update process to the eventlog

                try
                {
                    // Success is logged with event id 1 and failure with id 0 plus the error name.
                    // Logging errors are swallowed so they cannot hide the outcome.
                    if (UpdateProcessor.Instance.UpdateError == UpdateError.Success)
                    {
                        string message = "Automatic software update successful.";
                        EventLog.WriteEntry("Privifen.VNet.Player", message, EventLogEntryType.Information, 1);
                    }
                    else
                    {
                        string message = "Automatic software update failed.\n" + UpdateProcessor.Instance.UpdateError.ToString();
                        EventLog.WriteEntry("Privifen.VNet.Player", message, EventLogEntryType.Warning, 0);
                    }
                }
                catch { }
            }
        }

        public static CommandLineArgs CommandLineArgs
        {
            get
            {
                return commandLineArgs;
            }
        }

        /// <summary>
        /// Checks for another Update Processor instance already running
        /// </summary>
        /// <returns>True, if there is another update processor instance running.    False, otherwise</returns>
        private static bool GetIsAnotherUpdateProcessorRunning()
        {
            // Every copy of the update processor must use this same GUID for the check to see the
            // others.
            string updateProcessGuid = "{5465E317-102B-4ffe-8C8B-63738D3CB4B3}";
            SingleInstance updateProcessSingleInstance = new SingleInstance(updateProcessGuid);
            return updateProcessSingleInstance.Exists;
        }
    }
}
