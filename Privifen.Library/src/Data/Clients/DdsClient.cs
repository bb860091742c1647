using System;
using System.Data;
using Privifen.Library.Security.WebService;
using Privifen.Library.Tools.Persistence;

namespace Privifen.Library.Data.Clients
{
	/// <summary>
	/// Client of a DDS query service: the command's connection string is the service's URL. The
	/// client is known to the service by this machine's id and name.
	/// </summary>
	internal class DdsClient : ClientBase
	{
		private bool disposed;
		private DdsQueryService queryService;

		public DdsClient(DataCommand command) : base(command)
		{
		}

		~DdsClient()
		{
			Dispose(false);
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only an explicit dispose reaches the service.
			if (!this.disposed && disposing)
			{
				Stop();
			}
			this.disposed = true;
		}

		public override void Stop()
		{
			UnregisterQuery();
			base.Stop();
		}

		/// <summary>
		/// The service forgets the query that it registered for the command.
		/// </summary>
		private void UnregisterQuery()
		{
			if (this.queryService != null && this.command.queryId != 0)
			{
				this.queryService.UnregisterQuery(this.command.queryId);
				this.command.queryId = 0;
			}
		}

		/// <summary>
		/// Runs the command on the service, starting a session first. The service answers the id
		/// under which it registered the query in the results' extended properties.
		/// </summary>
		public override DataSet ExecuteQuery()
		{
			if (this.queryService == null)
			{
				MachineConfiguration machine = new MachineConfiguration();
				machine.Load();
				DdsQueryService service = new DdsQueryService(machine.MachineId, machine.Name, Guid.NewGuid().ToString());
				service.Url = this.command.Source.ConnectionString;
				try
				{
					service.StartSession();
				}
				catch (Exception e)
				{
					// StartSession has authorized the client again; the session starts now.
					if (HelperBase.GetSecurityCode(e) != SecurityCode.UnknownClient)
					{
						throw;
					}
					service.StartSession();
				}
				this.queryService = service;
			}

			// A command keeps one query registered: the one of an earlier run goes first.
			UnregisterQuery();
			DataSet results = this.queryService.ExecuteQuery(this.command);
			if (results != null && results.ExtendedProperties.Contains(DataCommand.QueryIdValueName))
			{
				this.command.queryId = Convert.ToInt64(results.ExtendedProperties[DataCommand.QueryIdValueName]);
			}
			return results;
		}
	}
}
