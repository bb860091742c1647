/*
 * Runs a DataCommand against an Oracle database through System.Data.OracleClient. It builds a new
 * connection and command from the command's source connection string, text, type and parameters,
 * fills a fresh DataSet through an OracleDataAdapter, and disposes the adapter, connection and
 * command even when the query fails.
 */
using System;
using System.Data.OracleClient;
using System.Data;

namespace Privifen.Library.Data.Clients
{
	internal class OracleClient : ClientBase
	{
		private bool disposed;
		
		public OracleClient(DataCommand command) : base(command)
		{
		}
		
		~OracleClient ()
		{
			Dispose(false);
		}
		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Only sets the flag, because connections live just for the span of one ExecuteQuery call.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			disposed=true;
		}

		#region Private stuff

		private OracleConnection CreateConnection()
		{
			// The connection is not opened here; the data adapter's Fill opens it and closes it
			// again.
			return new OracleConnection(command.Source.ConnectionString);
		}

		private OracleCommand CreateCommand()
		{
			// The local name hides the inherited command field, so the DataCommand is reached
			// through base.command.
			OracleCommand command=new System.Data.OracleClient.OracleCommand(base.command.CommandText,CreateConnection());
			
			// Converted by numeric value, so the DataCommand's CommandType values must match
			// System.Data.CommandType.
			command.CommandType=(System.Data.CommandType)base.command.CommandType;

			// Add the parameters
			foreach(Parameter parameter in base.command.Parameters)
			{
				// Each parameter is added by name with its ToQueryValue result as the value.
				command.Parameters.Add(parameter.ParameterName,parameter.ToQueryValue());
			}

			return command;
		}

		public override DataSet ExecuteQuery()
		{
			OracleCommand command=null;
			OracleDataAdapter adapter=null;
			try
			{
				command=CreateCommand();
				
				adapter=new OracleDataAdapter(command);
				
				DataSet dataSet=new DataSet();
				adapter.Fill(dataSet);

				return dataSet;
			}
			finally
			{
				// Disposal order is adapter, then connection, then command; a failure in
				// CreateCommand leaves both null and nothing to dispose.
				if(adapter!=null)
					adapter.Dispose();
				if(command!=null)
				{
					if(command.Connection!=null)
						command.Connection.Dispose();
					command.Dispose();
				}
			}

		}
		
		#endregion
	}
}
