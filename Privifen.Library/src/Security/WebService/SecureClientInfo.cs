using System;
using System.Data;
using System.Data.SqlClient;

namespace Privifen.Library.Security.WebService
{

	/// <summary>
	/// Keeps client keys, types, option flags and authorization periods in SecureClientInfo, and
	/// per-session keys and call authorizations in SecureSessionInfo. Each method opens and closes
	/// its own connection.
	/// </summary>
	public class SecureClientInfo 
	{
		/// <summary>Date that represents the default start and end date for a client, meaning it is not authorized</summary> 
		public static readonly DateTime NotAuthorizedDate = new DateTime(2000,1,1);

		/// <summary>Flags that can be enabled for a certain client</summary>
		[Flags]
		public enum ClientOptions
		{
			/// <summary>Specifies that the webservice client can request XRTD based messages without explicily encrypting the request (ontop of running on SSL)</summary>
			XrtdRequest			= 0x00000001
		}

		#region Construction

		/// <summary>Initializes a new instance of a SecureClientInfo</summary>
		/// <param name="connectionString">Connection string used to access the database</param>
		public SecureClientInfo(String connectionString)
		{
			this.connectionString = connectionString;
		}	

		#endregion

		#region Properties

		/// <summary>Connection string used to access the database.</summary>
		public String ConnectionString
		{
			// Affects later calls, except the data adapter, which keeps the string it was first
			// built with.
			set { this.connectionString = value; }
			get { return this.connectionString; }
		}

		#endregion

		#region Client Info Methods

		/// <summary>Inserts a row into the client info</summary>
		/// <param name="clientId">Client Id GUID</param>
		/// <param name="name">Name</param>
		/// <param name="address">Address</param>		
		/// <param name="publicKeyInfo">Public key information</param>
		public void Insert(Guid clientId, String name, String address, String publicKeyInfo, ClientType clientType)
		{
			// A new client gets no option flags and both dates at NotAuthorizedDate, so it is not
			// authorized until its period is set.
			Insert(clientId, name, address, publicKeyInfo, clientType, 0, NotAuthorizedDate, NotAuthorizedDate);
		}

		public void Insert(Guid clientId, String name, String address, String publicKeyInfo, ClientType clientType, ClientOptions flags)
		{
			Insert(clientId, name, address, publicKeyInfo, clientType, flags, NotAuthorizedDate, NotAuthorizedDate);
		}

		public void Insert(SecureClientInfoDataSet.SecureClientInfoRow row)
		{
			// Row values are cast back to the enums without a range check, so an undefined number
			// passes through as is.
			Insert(row.ClientId, row.Name, row.Address, row.PublicKeyInfo, (ClientType)row.ClientType, (ClientOptions)row.Flags, row.StartDate, row.EndDate);
		}
		
		/// <summary>
		/// name, address and publicKeyInfo must not be null. A parameter whose value is null is not
		/// sent, and the command fails.
		/// </summary>
		public void Insert(Guid clientId, String name, String address, String publicKeyInfo, ClientType clientType, ClientOptions flags, DateTime startDate, DateTime endDate)
		{
			String insertSQL = 
				"INSERT INTO SecureClientInfo" +
				"(ClientId, Name, Address, PublicKeyInfo, ClientType, Flags, StartDate, EndDate) " +
				"VALUES (@ClientId, @Name, @Address, @PublicKeyInfo, @ClientType, @Flags, @StartDate, @EndDate)";				

			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(insertSQL, conn))
			{
				conn.Open();

				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				cmd.Parameters.Add(new SqlParameter("@Name", name));
				cmd.Parameters.Add(new SqlParameter("@Address", address));
				cmd.Parameters.Add(new SqlParameter("@PublicKeyInfo", publicKeyInfo));
				// The enum is sent as its underlying integer.
				cmd.Parameters.Add(new SqlParameter("@ClientType", clientType));
				cmd.Parameters.Add(new SqlParameter("@Flags", flags));
				cmd.Parameters.Add(new SqlParameter("@StartDate", startDate));
				cmd.Parameters.Add(new SqlParameter("@EndDate", endDate));

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>Updates a row for a specific client Id</summary>
		/// <param name="clientId">Client Id GUID</param>
		/// <param name="name">Name</param>
		/// <param name="address">Address</param>		
		/// <param name="publicKeyInfo">Public key information</param>
		public void Set(Guid clientId, String name, String address, String publicKeyInfo, ClientType clientType)
		{
			// This overload and the next reset StartDate and EndDate to NotAuthorizedDate, so
			// calling them for an existing client withdraws its authorization.
			Set(clientId, name, address, publicKeyInfo, clientType, 0, NotAuthorizedDate, NotAuthorizedDate);
		}

		public void Set(Guid clientId, String name, String address, String publicKeyInfo, ClientType clientType, ClientOptions flags)
		{
			Set(clientId, name, address, publicKeyInfo, clientType, flags, NotAuthorizedDate, NotAuthorizedDate);
		}

		public void Set(SecureClientInfoDataSet.SecureClientInfoRow row)
		{
			Set(row.ClientId, row.Name, row.Address, row.PublicKeyInfo, (ClientType)row.ClientType, (ClientOptions)row.Flags, row.StartDate, row.EndDate);
		}

		/// <summary>Updates a row for a specific client Id.  If no row exists, then a new one will be created.</summary>
		/// <param name="clientId">Client Id GUID</param>
		/// <param name="name">Name</param>
		/// <param name="address">Address</param>		
		/// <param name="publicKeyInfo">Public key information</param>
		public void Set(Guid clientId, String name, String address, String publicKeyInfo, ClientType clientType, ClientOptions flags, DateTime startDate, DateTime endDate)
		{
			// Checks for the row first, then either inserts or updates. The insert runs on its own
			// connection while this one stays open.
			String existanceSql = 
				"SELECT ClientId FROM SecureClientInfo " +
				"WHERE (ClientId = @ClientId)";

			String updateSQL = 
				"UPDATE SecureClientInfo SET Name=@Name, Address=@Address, PublicKeyInfo=@PublicKeyInfo, ClientType=@ClientType, Flags=@Flags, StartDate=@StartDate, EndDate=@EndDate " +
				"WHERE (ClientId = @ClientId)";

			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(existanceSql, conn))
			{
				conn.Open();				

				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				
				// ExecuteScalar returns null when no row matches.
				if (cmd.ExecuteScalar() == null)
				{
					Insert(clientId, name, address, publicKeyInfo, clientType, flags, startDate, endDate);
					return ;
				}

				// The command is reused for the update. @ClientId is already bound, so only the
				// remaining values are added before the text is swapped.
				cmd.Parameters.Add(new SqlParameter("@Name", name));
				cmd.Parameters.Add(new SqlParameter("@Address", address));
				cmd.Parameters.Add(new SqlParameter("@PublicKeyInfo", publicKeyInfo));
				cmd.Parameters.Add(new SqlParameter("@ClientType", clientType));
				cmd.Parameters.Add(new SqlParameter("@Flags", flags));
				cmd.Parameters.Add(new SqlParameter("@StartDate", startDate));
				cmd.Parameters.Add(new SqlParameter("@EndDate", endDate));
				
				cmd.CommandText = updateSQL;
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>Checks if a particular client has security info</summary>
		/// <param name="clientId">GUID of the client</param>
		/// <returns><c>true</c> if security info is defined for this client, <c>false</c> otherwise</returns>
		public bool CheckClient(Guid clientId)
		{
			String checkSql = "SELECT ClientId FROM SecureClientInfo WHERE (ClientId = @ClientId)";
			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(checkSql, conn))
			{
				conn.Open();
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				if (cmd.ExecuteScalar() == null)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>Retrieves the public key and the type of a client</summary>
		/// <param name="clientId">GUID of the client</param>
		public void GetClientInfo(Guid clientId, out String publicKeyInfo, out ClientType clientType)
		{
			// These defaults are overwritten on success and go unused when the method throws.
			publicKeyInfo = null;
			clientType = ClientType.Guest;

			String sql = "select PublicKeyInfo, ClientType from SecureClientInfo where (ClientId = @ClientId)";
			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				using(SqlDataReader reader = cmd.ExecuteReader())
				{
					// A missing client throws here rather than returning the default values.
					if (reader.Read() == false)
					{
						throw new InvalidOperationException("Client security info does not exist");
					}
					// A NULL column makes this cast throw InvalidCastException.
					publicKeyInfo = (String)reader[0];
					clientType = (ClientType)reader[1];
				}
			}
		}

		/// <summary>
		/// Returns false for an unknown client as well as for one outside its period.
		/// </summary>
		public bool CheckAuthorization(Guid clientId)
		{
			String sql = "select StartDate, EndDate from SecureClientInfo where (ClientId = @ClientId)";
			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				using(SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.Read() == false)
						return false;

					DateTime startDate = (DateTime)reader[0];
					DateTime endDate = (DateTime)reader[1];
					return IsAuthorized(startDate, endDate);
				}					
			}	
		}

		public static bool IsAuthorized(SecureClientInfoDataSet.SecureClientInfoRow row)
		{
			return IsAuthorized(row.StartDate, row.EndDate);
		}

		/// <summary>
		/// Both bounds are inclusive and are compared with local time. With both dates at
		/// NotAuthorizedDate the window is the single instant 2000-01-01 00:00, so any current time
		/// falls outside it.
		/// </summary>
		private static bool IsAuthorized(DateTime startDate, DateTime endDate)
		{
			DateTime now = System.DateTime.Now;

			if ((now>=startDate) && (now<=endDate))
				return true;

			return false;
		}

		/// <summary>
		/// Changes only the in-memory row. The database keeps the old dates until the table is
		/// passed to UpdateClientTable.
		/// </summary>
		public static void MakeNotAuthorized(SecureClientInfoDataSet.SecureClientInfoRow row)
		{
			row.StartDate = NotAuthorizedDate;
			row.EndDate = NotAuthorizedDate;
		}

		/// <summary>Removes all security info about a client</summary>
		/// <param name="clientId">GUID of the client</param>
		public void Delete(Guid clientId)
		{
			try
			{
				String deleteClientSql = "DELETE FROM SecureClientInfo WHERE (ClientId = @ClientId)";
				String deleteSessionsSql = "DELETE FROM SecureSessionInfo WHERE (ClientId = @ClientId)";

				// Session rows for the client are deleted before the client row, on one
				// connection.
				using(SqlConnection conn = new SqlConnection(this.ConnectionString))
				using(SqlCommand cmd = new SqlCommand(deleteSessionsSql, conn))
				{
					conn.Open();

					cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
					cmd.ExecuteNonQuery();

					cmd.CommandText = deleteClientSql;
					cmd.ExecuteNonQuery();
				}
			}
			catch (SqlException ex)
			{
				// A SqlException is traced and passed on, so the caller learns that the rows may
				// not have been removed.
				System.Diagnostics.Trace.WriteLine(ex.ToString());
				throw;
			}
		}

		/// <summary>Retrives the public security key information of a particular client</summary>
		/// <param name="clientId">GUID of the client</param>
		/// <returns>The public key information or <c>null</c> if security does not exist for this client</returns>
		public String LoadClientKeyInfo(Guid clientId)
		{
			String sql = "select PublicKeyInfo from SecureClientInfo where (ClientId = @ClientId)";
			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				// The as cast yields null both when no row matches and when the column is NULL.
				return cmd.ExecuteScalar() as String;
			}
		}

		#endregion		

		#region Client Session Info Methods

		/// <summary>Adds a new session info row if it is not already present</summary>		
		/// <param name="clientId">ID of the client that initiated the session</param>
		/// <param name="sessionName">Name of the session</param>		
		private void AddClientSessionInfoRow(SqlConnection conn, Guid clientId, String sessionName)
		{
			// Ensures a session row exists so the following UPDATE has a row to change. An
			// existing row is left untouched.
			String existanceSql = 
				"SELECT ClientId, SessionName FROM SecureSessionInfo " +
				"WHERE (ClientId = @ClientId) AND (SessionName = @SessionName)";

			String insertSQL = 
				"INSERT INTO SecureSessionInfo" +
				"(ClientId, SessionName, CallAuthorization, SymmetricKey, SymmetricIV) " +
				"VALUES (@ClientId, @SessionName, @CallAuthorization, @SymmetricKey, @SymmetricIV)";

			using(SqlCommand cmd = new SqlCommand(existanceSql, conn))
			{
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				cmd.Parameters.Add(new SqlParameter("@SessionName", sessionName));
				// The placeholder values are bound on the existence query too, because the same
				// command is reused for the insert once its text is swapped. A new row starts with
				// one-byte placeholders in all three binary columns.
				cmd.Parameters.Add(new SqlParameter("@CallAuthorization", new byte[1]));
				cmd.Parameters.Add(new SqlParameter("@SymmetricKey", new byte[1]));
				cmd.Parameters.Add(new SqlParameter("@SymmetricIV", new byte[1]));

				if (cmd.ExecuteScalar() == null)
				{					
					cmd.CommandText = insertSQL;
					cmd.ExecuteNonQuery();					
				}
			}
		}

		/// <summary>Saves information for a client session</summary>
		/// <param name="clientId">ID of the client that initiated the session</param>
		/// <param name="sessionName">Name of the session</param>
		/// <param name="sessionInfo">Session information.  Its symmetric key and IV are stored in the database.</param>
		public void SaveClientSessionInfo(Guid clientId, String sessionName, SessionInfo sessionInfo)
		{
			String sql =
				"UPDATE SecureSessionInfo SET SymmetricKey = @SymmetricKey, SymmetricIV = @SymmetricIV " +
				"WHERE (ClientId = @ClientId) AND (SessionName = @SessionName)";

			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				// The row must exist first, because an UPDATE that matches no row changes nothing.
				AddClientSessionInfoRow(conn, clientId, sessionName);

				cmd.Parameters.Add("@ClientId", clientId);
				cmd.Parameters.Add("@SessionName", sessionName);
				cmd.Parameters.Add("@SymmetricKey", sessionInfo.SymmetricKey);
				cmd.Parameters.Add("@SymmetricIV", sessionInfo.SymmetricIV);
				cmd.ExecuteNonQuery();
			}						
		}

		/// <summary>Saves the call authorization for a client session</summary>
		/// <param name="clientId">ID of the client that initiated the session</param>
		/// <param name="sessionName">Name of the session</param>
		/// <param name="callAuthorization">Encoded call authorization to store</param>
		public void SaveClientCallAuthorization(Guid clientId, String sessionName, byte[] callAuthorization)
		{				
			String sql =
				"UPDATE SecureSessionInfo SET CallAuthorization = @CallAuthorization " +
				"WHERE (ClientId = @ClientId) AND (SessionName = @SessionName)";

			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				// Makes sure the row exists. On a newly created row, the key and IV stay one-byte
				// placeholders until SaveClientSessionInfo runs.
				AddClientSessionInfoRow(conn, clientId, sessionName);

				cmd.Parameters.Add("@ClientId", clientId);
				cmd.Parameters.Add("@CallAuthorization", callAuthorization);
				cmd.Parameters.Add("@SessionName", sessionName);
				cmd.ExecuteNonQuery();
			}
		}
		
		/// <summary>Loads the symetric key information for a client</summary>
		/// <param name="clientId">Client GUID</param>
		/// <param name="sessionName">Session for the client</param>		
		/// <returns>The session information, or <c>null</c> if it does not exist</returns>
		public SessionInfo LoadClientSessionInfo(Guid clientId, String sessionName)
		{	
			String sql = "select SymmetricKey,SymmetricIV from SecureSessionInfo where (ClientId = @ClientId) AND (SessionName = @SessionName)";
			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				cmd.Parameters.Add(new SqlParameter("@SessionName", sessionName));

				using(SqlDataReader reader = cmd.ExecuteReader())
				{
					// No session row gives null. A row with NULL columns makes the casts below
					// throw.
					if (reader.Read() == false)
						return null;

					SessionInfo sessionInfo = new SessionInfo();
					sessionInfo.SymmetricKey = (byte[])reader[0]; 
					sessionInfo.SymmetricIV = (byte[])reader[1];
					return sessionInfo;
				}
			}
		}

		/// <summary>Determines if there is encoded call authorization (for non-repeating messages) available for a client session</summary>
		/// <param name="clientId">Client GUID</param>
		/// <param name="sessionName">Session for the client</param>				
		public byte[] LoadClientCallAuthorization(Guid clientId, String sessionName)
		{	
			String sql = "select CallAuthorization from SecureSessionInfo where (ClientId = @ClientId) AND (SessionName = @SessionName)";
			using(SqlConnection conn = new SqlConnection(this.ConnectionString))
			using(SqlCommand cmd = new SqlCommand(sql, conn))
			{
				conn.Open();
				cmd.Parameters.Add(new SqlParameter("@ClientId", clientId));
				cmd.Parameters.Add(new SqlParameter("@SessionName", sessionName));
				// Null when the session row is missing or its column is NULL. A freshly created
				// row returns the one-byte placeholder.
				return cmd.ExecuteScalar() as byte[];
			}
		}
		#endregion		

		#region Data Methods

		/// <summary>
		/// Built once and cached. The adapter keeps the connection string in use at its first call
		/// for its whole life.
		/// </summary>
		private SqlDataAdapter GetAdapter()
		{			
			if (this.adapter != null)
				return this.adapter;

			this.adapter = new SqlDataAdapter("SELECT ClientId, Name, Address, PublicKeyInfo, ClientType, Flags, StartDate, EndDate FROM SecureClientInfo", this.connectionString);
			this.adapter.TableMappings.Add("Table", "SecureClientInfo");
			// Insert and update append a SELECT so the written row is read back into the DataRow.
			this.adapter.InsertCommand = new SqlCommand("INSERT INTO SecureClientInfo(ClientId, Name, Address, PublicKeyInfo, ClientType, Flags, StartDate, EndDate) VALUES (@ClientId, @Name, @Address, @PublicKeyInfo, @ClientType, @Flags, @StartDate, @EndDate); SELECT ClientId, Name, Address, PublicKeyInfo, ClientType, Flags, StartDate, EndDate FROM SecureClientInfo WHERE (ClientId = @ClientId)", this.adapter.SelectCommand.Connection);
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@ClientId", System.Data.SqlDbType.UniqueIdentifier, 16, "ClientId"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@Name", System.Data.SqlDbType.NVarChar, 50, "Name"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@Address", System.Data.SqlDbType.NVarChar, 50, "Address"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@PublicKeyInfo", System.Data.SqlDbType.NVarChar, 2048, "PublicKeyInfo"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@ClientType", System.Data.SqlDbType.Int, 4, "ClientType"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@Flags", System.Data.SqlDbType.Int, 4, "Flags"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@StartDate", System.Data.SqlDbType.DateTime, 8, "StartDate"));
			this.adapter.InsertCommand.Parameters.Add(new SqlParameter("@EndDate", System.Data.SqlDbType.DateTime, 8, "EndDate"));
			// @Original_ClientId reads the row's original version, so a row whose ClientId was
			// edited still finds its old record.
			this.adapter.UpdateCommand = new SqlCommand("UPDATE SecureClientInfo SET ClientId = @ClientId, Name = @Name, Address = @Address, PublicKeyInfo = @PublicKeyInfo, ClientType = @ClientType, Flags = @Flags, StartDate = @StartDate, EndDate = @EndDate WHERE (ClientId = @Original_ClientId); SELECT ClientId, Name, Address, PublicKeyInfo, ClientType, Flags, StartDate, EndDate FROM SecureClientInfo WHERE (ClientId = @ClientId)", this.adapter.SelectCommand.Connection);
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@ClientId", System.Data.SqlDbType.UniqueIdentifier, 16, "ClientId"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@Name", System.Data.SqlDbType.NVarChar, 50, "Name"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@Address", System.Data.SqlDbType.NVarChar, 50, "Address"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@PublicKeyInfo", System.Data.SqlDbType.NVarChar, 2048, "PublicKeyInfo"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@ClientType", System.Data.SqlDbType.Int, 4, "ClientType"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@Flags", System.Data.SqlDbType.Int, 4, "Flags"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@StartDate", System.Data.SqlDbType.DateTime, 8, "StartDate"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@EndDate", System.Data.SqlDbType.DateTime, 8, "EndDate"));
			this.adapter.UpdateCommand.Parameters.Add(new SqlParameter("@Original_ClientId", System.Data.SqlDbType.UniqueIdentifier, 16, System.Data.ParameterDirection.Input, false, 0, 0, "ClientId", System.Data.DataRowVersion.Original, null));
			this.adapter.DeleteCommand = new SqlCommand("DELETE FROM SecureClientInfo WHERE (ClientId = @Original_ClientId)", this.adapter.SelectCommand.Connection);
			this.adapter.DeleteCommand.Parameters.Add(new SqlParameter("@Original_ClientId", System.Data.SqlDbType.UniqueIdentifier, 16, System.Data.ParameterDirection.Input, false, 0, 0, "ClientId", System.Data.DataRowVersion.Original, null));
			return this.adapter;
		}

		public SecureClientInfoDataSet.SecureClientInfoDataTable GetClientTable()
		{
			SqlDataAdapter adapter = this.GetAdapter();
			SecureClientInfoDataSet.SecureClientInfoDataTable table = new SecureClientInfoDataSet.SecureClientInfoDataTable();
			adapter.Fill(table);
			return table;
		}

		public void UpdateClientTable(SecureClientInfoDataSet.SecureClientInfoDataTable table)
		{
			SqlDataAdapter adapter = this.GetAdapter();
			adapter.Update(table);
			// Reached only if Update succeeds. A failure leaves the pending changes on the table.
			table.AcceptChanges();
		}
		#endregion

	
		/// <summary>
		/// Created lazily by GetAdapter.
		/// </summary>
		SqlDataAdapter adapter = null;
		String connectionString;
	}
}
