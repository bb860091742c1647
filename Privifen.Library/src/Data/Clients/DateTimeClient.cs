using System;
using System.Data;

namespace Privifen.Library.Data.Clients
{
	/// <summary>
	/// Client of the system.datetime provider: answers the system's current date and time.
	/// </summary>
	internal class DateTimeClient : ClientBase
	{
		public const string TableName = "DateTime";
		public const string ColumnName = "DateTime";

		public DateTimeClient(DataCommand command) : base(command)
		{
		}

		public override void Dispose()
		{
		}

		/// <summary>
		/// One table of one row whose one column holds the current local date and time.
		/// </summary>
		public override DataSet ExecuteQuery()
		{
			DataSet dataSet = new DataSet();
			DataTable table = dataSet.Tables.Add(TableName);
			table.Columns.Add(ColumnName, typeof(DateTime));
			table.Rows.Add(DateTime.Now);
			return dataSet;
		}
	}
}
