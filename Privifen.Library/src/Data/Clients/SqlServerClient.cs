/*
 * Runs a DataCommand on SQL Server: each ExecuteQuery builds a new connection and SqlCommand from
 * the command's source, text, type, timeout and parameters, fills a new DataSet through a
 * SqlDataAdapter, and in finally disposes adapter, connection and command whether or not the fill
 * throws, so no connection outlives a call.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Privifen.Library.Data.Clients
{
	internal class SqlServerClient : ClientBase
	{
		#region Private Fields

		private bool disposed;

		#endregion

		#region Construction and Destruction

		public SqlServerClient(DataCommand command)
			: base(command)
		{
		}

		~SqlServerClient()
		{
			Dispose(false);
		}
		#endregion

		#region Private Methods

		private SqlConnection CreateConnection()
		{
			return new SqlConnection(command.Source.ConnectionString);
		}

		private SqlCommand CreateCommand()
		{
			var cmd = new SqlCommand(command.CommandText, CreateConnection());

			cmd.CommandType = (CommandType)command.CommandType;
			cmd.CommandTimeout = command.CommandTimeout;

			foreach (Parameter item in command.Parameters)
				cmd.Parameters.AddWithValue(item.ParameterName, item.ToQueryValue());
          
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
			disposed = true;
		}
		#endregion

		#region IClient Members

		public override DataSet ExecuteQuery()
		{
			SqlDataAdapter adapter = null;
			SqlCommand cmd = null;

			try
			{
				cmd = CreateCommand();

				adapter = new SqlDataAdapter(cmd);
				var dataSet = new DataSet();
				// Fill opens the closed connection itself and closes it again afterwards, so no
				// Open call is needed.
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
					// disposed here first.
					if (cmd.Connection != null)
						cmd.Connection.Dispose();
					cmd.Dispose();
				}
			}
		}
		#endregion
	}
}
