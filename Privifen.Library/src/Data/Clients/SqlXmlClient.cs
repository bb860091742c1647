/*
 * Runs a DataCommand on SQL Server and loads the XML that the server returns into a new DataSet.
 * Each query opens and disposes its own connection and command, so no state is held between calls.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace Privifen.Library.Data.Clients
{
	/// <summary>
	/// Summary description for SqlXmlClient.
	/// </summary>
	internal class SqlXmlClient : ClientBase
	{
		private bool disposed = false;

		public SqlXmlClient(DataCommand command) : base(command)
		{}

		~SqlXmlClient()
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
			if (!this.disposed)
			{
			}

			this.disposed = true;
		}

		/// <summary>
		/// Runs the command text on SQL Server and reads the XML that the server answers.
		/// </summary>
		public override DataSet ExecuteQuery()
		{
			using (SqlConnection connection = new SqlConnection(command.Source.ConnectionString))
			using (SqlCommand sqlCommand = new SqlCommand(command.CommandText, connection))
			{
				// The cast assumes the numbers behind command.CommandType match
				// System.Data.CommandType.
				sqlCommand.CommandType = (CommandType)command.CommandType;
				sqlCommand.CommandTimeout = command.CommandTimeout;
				foreach (Parameter parameter in command.Parameters)
				{
					// AddWithValue infers each SQL parameter type from the runtime type of
					// ToQueryValue's result.
					sqlCommand.Parameters.AddWithValue(parameter.ParameterName, parameter.ToQueryValue());
				}

				connection.Open();
				DataSet dataSet = new DataSet();
				// The reader is closed before the using blocks end, while the connection is still
				// open.
				using (System.Xml.XmlReader reader = sqlCommand.ExecuteXmlReader())
				{
					dataSet.ReadXml(reader);
				}
				return dataSet;
			}
		}
	}
}
