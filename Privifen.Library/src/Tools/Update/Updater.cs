using System;
using System.Diagnostics;
using System.Reflection;
using System.Web.Services.Protocols;
using Privifen.Library.Security.WebService;

namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Summary description for Updater.
	/// </summary>
	public class Updater
	{
		private string mainAppPath;
		private string selfTerminateService;

		private IUpdateServiceProxy updateServiceProxy;
		private IDownloadServiceProxy downloadServiceProxy;

		/// <summary>
		/// This is a single process-wide instance with no locking. The first successful create
		/// fixes both proxies.
		/// </summary>
		private static Updater instance;
		
		private Updater(IUpdateServiceProxy updateServiceProxy, IDownloadServiceProxy downloadServiceProxy)
		{
			this.downloadServiceProxy = downloadServiceProxy;
			this.updateServiceProxy = updateServiceProxy;
		}

        /// <summary>
        /// An existing instance is returned before the argument is checked. A new argument must
        /// implement both proxy interfaces.
        /// </summary>
        public static Updater CreateUpdater(object updateSupportingWebService)
        {
            if (instance != null)
            {
                return instance;
            }

            IUpdateServiceProxy updateServiceProxy = updateSupportingWebService as IUpdateServiceProxy;
            if (updateServiceProxy == null)
            {
                throw new ArgumentException("UpdateSupportingWebService must implement IUpdateServiceProxy.",
                    "updateSupportingWebService");
            }

            IDownloadServiceProxy downloadServiceProxy = updateSupportingWebService as IDownloadServiceProxy;
            if (downloadServiceProxy == null)
            {
                throw new ArgumentException("UpdateSupportingWebService must implement IDownloadServiceProxy.",
                    "updateSupportingWebService");
            }

            return CreateUpdater(updateServiceProxy, downloadServiceProxy);
        }

		public static Updater CreateUpdater(
			IUpdateServiceProxy updateServiceProxy,
			IDownloadServiceProxy downloadServiceProxy)
		{
			if (updateServiceProxy == null)
			{
				throw new ArgumentNullException("updateServiceProxy");
			}

			if (downloadServiceProxy == null)
			{
				throw new ArgumentNullException("downloadServiceProxy");
			}

			// Calls after the first ignore the proxies passed in and return the first instance.
			if (instance == null)
			{
				instance = new Updater(updateServiceProxy, downloadServiceProxy);
			}

			return instance;
		}

		public static Updater Instance
		{
			get
			{
				if (instance == null)
				{
					throw new InvalidOperationException(
						"The Updater must be created before this property can be accessed."
						);
				}

				return instance;
			}
		}

		public bool CheckForUpdates()
		{
			return GetLocalVersion() != GetServerVersion();
		}

		public void InstallUpdates()
		{
			InstallUpdates(true);
		}

		/// <summary>
		/// Passing false skips the server version query and always downloads.
		/// </summary>
		public void InstallUpdates(bool checkForUpdates)
		{
            Trace.WriteLine("AutoUpdates - Updater.InstallUpdates");

			// If needed, verify that an update is available.
			if (checkForUpdates)
			{
				bool updatesAvailable = CheckForUpdates();

				if (!updatesAvailable)
				{
					throw new UpdateException(UpdateError.UpdateNotNeeded);
				}
			}

            Trace.WriteLine("AutoUpdates - Updater.InstallUpdates - DownlaodFiles");

			DownloadResults results = DownloadFiles();
            
            if (!results.Successful)
            {
                Trace.WriteLine("AutoUpdates - Failed. Do cleanup and throw exception");
                // The download results are cleaned up before the failure is thrown, so the caller
                // gets nothing back to clean.
                results.CleanUp();
                throw new UpdateException(UpdateError.FileDownloadFailure);
            }

			// At this point, all update files should be current.
			// Time to run the update process.

            Trace.WriteLine("AutoUpdates - Updater.InstallUpdates - Update process");

            UpdateProcess updateProcess = new UpdateProcess(results);
            updateProcess.MainAppPath = this.MainAppPath;
            // Both settings are copied onto the process before Spawn, so later changes on the
            // Updater do not reach a running update.
            updateProcess.SelfTerminateService = this.SelfTerminateService;
			updateProcess.Spawn();
		}

		/// <summary>
		/// Gets or sets the UpdateServerUrl value.
		/// </summary>
		public string UpdateServerUrl
		{
			get
			{
				// Only the update proxy's Url is read or set here; the download proxy is left as
				// it is.
				return updateServiceProxy.Url;
			}
			set
			{
				updateServiceProxy.Url = value;
			}
		}

		/// <summary>
		/// Gets or sets the MainAppPath value.
		/// </summary>
		public string MainAppPath
		{
			get
			{
				return mainAppPath;
			}
			set
			{
				mainAppPath = value;
			}
		}

		/// <summary>
		/// Gets or sets the SelfTerminateService value.
		/// </summary>
		public string SelfTerminateService
		{
			get
			{
				return selfTerminateService;
			}
			set
			{
				selfTerminateService = value;
			}
		}

		/// <summary>
		/// Every exception is logged and turned into DownloadResults.Failure, so InstallUpdates
		/// sees a result and never the exception itself.
		/// </summary>
		private DownloadResults DownloadFiles()
		{
			try
			{
				// Download new modules to the users calling working directory
				BatchDownloader batchDownloader = new BatchDownloader(downloadServiceProxy);
				
				// Get the string array of destination path and modulename
				string[] updateFiles = updateServiceProxy.GetUpdateFileList();

				// Download the modules
				return batchDownloader.DownloadFiles(updateFiles);
			}
			catch (SoapException se)
			{
				Trace.WriteLine(se.ToString());
                EventLogUtility.WriteEntry(se);

				return DownloadResults.Failure;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
                EventLogUtility.WriteEntry(ex);

				return DownloadResults.Failure;
			}
		}

		/// <summary>
		/// Gets the local mainapp version.
		/// </summary>
		public string GetLocalVersion()
		{
			try
			{
				string mainAppFileName;

				// If no path is set, the version of the running executable is used: off Windows, the
				// main module is the runtime, and the running executable is the entry assembly.
				if (MainAppPath != null && MainAppPath.Length > 0)
				{
					mainAppFileName = MainAppPath;
				}
				else
				{
					mainAppFileName = Environment.OSVersion.Platform == PlatformID.Win32NT ? Process.GetCurrentProcess().MainModule.FileName : Assembly.GetEntryAssembly().Location;
				}

				System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(mainAppFileName);

				// This is null when the file has no version resource.
				return fileVersionInfo.FileVersion;
			}
			catch (Exception ex)
			{
				// Failures are wrapped so CheckForUpdates callers only need to handle
				// InvalidOperationException here.
				throw new InvalidOperationException(
					"There was an error obtaining the local file version.",
					ex
					);
			}
		}

		/// <summary>
		/// Gets the current update package version.
		/// </summary>
		private string GetServerVersion()
		{
			try
			{
				return updateServiceProxy.GetCurrentVersion();
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(
					"There was an error while attempting to discover the software version "
					+ "available on the update server.",
					ex
					);
			}
		}
	}
}
