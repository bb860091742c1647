/*
 * Runs a DataCommand against an ODBC source and returns the rows as a DataSet. Each ExecuteQuery
 * call builds its own connection and command from the command's connection string, text, type,
 * timeout and parameters, fills a DataSet through an adapter, then disposes the adapter,
 * connection and command.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace Privifen.Library.Data.Clients
{
	internal class OdbcClient : ClientBase
	{
		#region Private Fields

		private bool disposed;

		#endregion

		#region Construction and Destruction

		public OdbcClient(DataCommand command)
			: base(command)
		{
		}

		~OdbcClient()
		{
			Dispose(false);
		}
		#endregion

		#region Private Methods

		private OdbcConnection CreateConnection()
		{
			return new OdbcConnection(command.Source.ConnectionString);
		}

		private OdbcCommand CreateCommand()
		{
			var cmd = new OdbcCommand(command.CommandText, CreateConnection());

			// Cast by number, so StoredProcedure (4) becomes CommandType.StoredProcedure.
			cmd.CommandType = (CommandType)command.CommandType;
			cmd.CommandTimeout = command.CommandTimeout;

			foreach (Parameter item in command.Parameters)
				cmd.Parameters.Add(item.ParameterName, item.ToQueryValue());
          
			return cmd;
		}

		#endregion

		#region IDisposable Members

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only sets the flag, because each query releases its own ODBC objects.
			disposed = true;
		}
		#endregion

		#region IClient Members

		public override DataSet ExecuteQuery()
		{
			OdbcDataAdapter adapter = null;
			OdbcCommand cmd = null;

			try
			{
				cmd = CreateCommand();

				adapter = new OdbcDataAdapter(cmd);
				var dataSet = new DataSet();
				// Fill opens the closed connection itself and closes it afterwards.
				adapter.Fill(dataSet);

				return dataSet;
			}
			finally
			{
				if (adapter != null)
					adapter.Dispose();
				if (cmd != null)
				{
					// Disposing the command does not dispose its connection, so the connection is
					// disposed separately.
					if (cmd.Connection != null)
						cmd.Connection.Dispose();
					cmd.Dispose();
				}
			}
		}
		#endregion
	}
}
