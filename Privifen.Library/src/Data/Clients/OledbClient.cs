/*
 * Runs a data command against an OLE DB source and returns the results as a DataSet. ExecuteQuery
 * builds a new connection and command from the command's connection string, text, type, timeout
 * and parameters, and fills a DataSet through an adapter. It then disposes the adapter, connection
 * and command whether the fill succeeds or throws.
 */
namespace Privifen.Library.Data.Clients
{
  using System;
  using System.Data;
  using System.Data.OleDb;

  using Privifen.Library.Tools;

  internal class OledbClient : ClientBase
  {
    #region Fields

    private bool disposed = false;

    #endregion

    #region Constructors

    public OledbClient(DataCommand command) : base(command) {}

    #endregion

    #region Destructors

    ~OledbClient() { Dispose(false); }

    #endregion

    #region Public Methods

    public override void Dispose()
    { Dispose(true); GC.SuppressFinalize(this); }

    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
      }
      this.disposed = true;
    }
    #endregion

    #region Private Methods

    private OleDbConnection CreateConnection()
    {
      return new OleDbConnection(this.command.Source.ConnectionString);
    }

    private OleDbCommand CreateCommand()
    {
      OleDbCommand c = new OleDbCommand(this.command.CommandText, CreateConnection());
      c.CommandType = (CommandType)this.command.CommandType;
      c.CommandTimeout = this.command.CommandTimeout;
      foreach (Parameter p in this.command.Parameters)
      {
        // OLE DB binds parameters by position, not by name, so their order in the command's
        // collection must match the placeholders in the text.
        c.Parameters.Add(p.ParameterName, p.ToQueryValue());
      }
      return c;
    }

    #endregion

    #region ClientBase Overrides

    public override DataSet ExecuteQuery()
    {
      OleDbCommand c = null;
      OleDbDataAdapter a = null;

      try
      {
        c = CreateCommand();
        a = new OleDbDataAdapter(c);
        DataSet results = new DataSet();
        // Fill opens the closed connection itself and closes it again afterwards, so no explicit
        // Open is needed.
        a.Fill(results);
        return results;
      }
      finally
      {
        if (a != null)
        {
          a.Dispose();
        }

        if (c != null)
        {
          // The connection is created inside CreateCommand and nothing else holds it, so it is
          // disposed here along with the command.
          if (c.Connection != null)
          {
            c.Connection.Dispose();
          }
          c.Dispose();
        }
      }
    }

    #endregion
  }
}
