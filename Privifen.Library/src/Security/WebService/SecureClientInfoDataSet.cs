/*
 * A typed DataSet whose nested table class creates eight fixed columns and makes every row a
 * SecureClientInfoRow. The row's properties read and write those columns by name with a cast, so
 * the names in the table constructor and in the properties must stay alike, or a property throws
 * on use.
 */
namespace Privifen.Library.Security.WebService
{
  using System;
  using System.Data;

  /// <summary>
  /// Typed DataSet of the SecureClientInfo table: the clients that the server knows.
  /// </summary>
  [Serializable()]
  public class SecureClientInfoDataSet : DataSet
  {
    public class SecureClientInfoDataTable : TypedTableBase<SecureClientInfoRow>
    {
      public SecureClientInfoDataTable()
      {
        this.TableName = "SecureClientInfo";
        this.Columns.Add("ClientId", typeof(Guid));
        this.Columns.Add("Name", typeof(string));
        this.Columns.Add("Address", typeof(string));
        this.Columns.Add("PublicKeyInfo", typeof(string));
        this.Columns.Add("ClientType", typeof(int));
        this.Columns.Add("Flags", typeof(int));
        this.Columns.Add("StartDate", typeof(DateTime));
        this.Columns.Add("EndDate", typeof(DateTime));
      }

      protected override Type GetRowType()
      {
        return typeof(SecureClientInfoRow);
      }

      /// <summary>
      /// DataTable calls this whenever it makes a row, so both NewRow and loaded rows come out as
      /// SecureClientInfoRow and the typed properties work on them.
      /// </summary>
      protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
      {
        return new SecureClientInfoRow(builder);
      }
    }

    public class SecureClientInfoRow : DataRow
    {
      internal SecureClientInfoRow(DataRowBuilder builder)
        : base(builder)
      {
      }

      /// <summary>
      /// A column holds DBNull until set, since none has a default value, and the cast then throws
      /// InvalidCastException; the same holds for every property below.
      /// </summary>
      public Guid ClientId
      {
        get { return (Guid)this["ClientId"]; }
        set { this["ClientId"] = value; }
      }

      public string Name
      {
        get { return (string)this["Name"]; }
        set { this["Name"] = value; }
      }

      public string Address
      {
        get { return (string)this["Address"]; }
        set { this["Address"] = value; }
      }

      public string PublicKeyInfo
      {
        get { return (string)this["PublicKeyInfo"]; }
        set { this["PublicKeyInfo"] = value; }
      }

      public int ClientType
      {
        get { return (int)this["ClientType"]; }
        set { this["ClientType"] = value; }
      }

      public int Flags
      {
        get { return (int)this["Flags"]; }
        set { this["Flags"] = value; }
      }

      public DateTime StartDate
      {
        get { return (DateTime)this["StartDate"]; }
        set { this["StartDate"] = value; }
      }

      public DateTime EndDate
      {
        get { return (DateTime)this["EndDate"]; }
        set { this["EndDate"] = value; }
      }
    }
  }
}
