/*
 * Answers a data command against an XML file whose path is held in the source's connection string,
 * and returns a DataSet. ExecuteQuery sends XPath commands to ExecuteXPathQuery. That method puts
 * quoted literals in place of {name} placeholders, selects nodes and copies them under a new root
 * shaped like the original. Every other command type goes to ExecuteDatasetQuery. It loads the
 * file into a DataSet and has ParseQuery split a small SELECT/FROM/WHERE/ORDER BY text into the
 * select, where, orderBy, selectedTable and columnNames fields. It then filters and sorts one
 * table through its DefaultView. ParseQuery must run before those fields are read, and it resets
 * them on each call.
 */
namespace Privifen.Library.Data.Clients
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Globalization;
  using System.Linq;
  using System.Text;
  using System.Xml;

  internal class XmlFileClient : ClientBase
  {
    #region Fields

    private bool disposed = false;
    private string select;
    private string where;
    private string orderBy;
    private string selectedTable;
    /// <summary>
    /// Null means all columns are kept; it stays null when the field list is "*" or no field list
    /// could be read.
    /// </summary>
    private ArrayList columnNames;

    #endregion

    #region Constructors

    public XmlFileClient(DataCommand command)
      : base(command)
    {
    }

    #endregion

    #region Destructors

    ~XmlFileClient() { Dispose(false); }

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

    /// <summary>
    /// XPath 1.0 string literals have no escape character, so the value is wrapped in whichever
    /// quote it lacks. When it holds both kinds, it is split at each double quote and rebuilt with
    /// concat: a"b'c becomes concat("a", '"', "b'c").
    /// </summary>
    private static string ToXPathLiteral(string value)
    {
      if (value.IndexOf('"') < 0)
      {
        return "\"" + value + "\"";
      }

      if (value.IndexOf('\'') < 0)
      {
        return "'" + value + "'";
      }

      return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
    }

    private DataSet ExecuteXPathQuery()
    {
      // if our source is an XML document, then the source will contain
      // the file path (not database connection string), so open the file

      XmlDocument data = new XmlDocument();
      // With no resolver, Load fetches no external DTDs or entities that the file refers to.
      data.XmlResolver = null;
      data.Load(this.command.Source.ConnectionString);

      XmlDocument results;
      // An empty command returns the whole document unfiltered.
      if (this.command.CommandText.Length < 1)
      {
        results = data;
      }
      else
      {
        string xPath;
        if (this.command.Parameters.Count < 1)
        {
          xPath = this.command.CommandText;
        }
        else
        {
          // if the query consists of parameters, then replace the xpath parameter
          // place holders with "parameter" values

          StringBuilder xPathBuilder = new StringBuilder(this.command.CommandText);

          foreach (Parameter p in this.command.Parameters)
          {
            string replaceTag = "{" + p.ParameterName + "}";
            // Every occurrence of {name} is replaced, and the value goes in as a single XPath
            // string literal rather than as raw XPath text.
            xPathBuilder.Replace(replaceTag, ToXPathLiteral(p.ParameterValue.ToString()));
          }

          xPath = xPathBuilder.ToString();
        }

        XmlNodeList nodes = data.SelectNodes(xPath);
        results = new XmlDocument();
        // The new root copies the source root's prefix, name and namespace, so ReadXml sees the
        // same outer element, with the selected nodes as its children.
        results.AppendChild(results.CreateElement(data.DocumentElement.Prefix, data.DocumentElement.LocalName, data.DocumentElement.NamespaceURI));
        foreach (XmlNode node in nodes)
        {
          // ImportNode with deep set to true copies each node and its subtree into the results
          // document, because a node can only be appended within the document that owns it.
          XmlNode current = results.ImportNode(node, true);
          results.DocumentElement.AppendChild(current);
        }
      }

      DataSet ds = new DataSet();
      ds.ReadXml(new XmlNodeReader(results.DocumentElement));

      return ds;
    }

    private void ParseQuery()
    {
      // All parsed fields are cleared first, so nothing from an earlier command carries into this
      // one.
      this.select = null;
      this.where = null;
      this.orderBy = null;
      this.selectedTable = null;
      this.columnNames = null;

      CompareInfo compare = CultureInfo.CurrentCulture.CompareInfo;

      string originalCommand = this.command.CommandText.Trim();

      if (this.command.Parameters.Count > 0)
      {
        // need to replace parameters

        StringBuilder commandWithParameterValues = new StringBuilder(originalCommand);
        string paramName;

        // Longer names go first, so @idx is replaced before @id could take its start.
        foreach (Parameter p in this.command.Parameters.Cast<Parameter>().OrderByDescending(parameter => parameter.ParameterName.TrimStart('@').Length))
        {
          // Names without a leading @ get one, so both Name and @Name replace the @Name token in
          // the text.
          if (p.ParameterName[0] != '@')
          {
            paramName = "@" + p.ParameterName;
          }
          else
          {
            paramName = p.ParameterName;
          }
          // A quote inside the value is doubled, as a row filter literal escapes it.
          commandWithParameterValues.Replace(paramName, "'" + p.ToQueryValue().ToString().Replace("'", "''") + "'");
        }

        originalCommand = commandWithParameterValues.ToString();
      }

      // supported SQL format:
      // SELECT <fields> FROM <table> WHERE <filter> ORDER BY <field1> <direction>, <field2> <direction>, <etc.>

      int selectStart = compare.IndexOf(originalCommand, "select ", CompareOptions.IgnoreCase);
      // SELECT counts only at the very start of the trimmed text. Anywhere else it is ignored, and
      // the text is read as a filter.
      if (0 != selectStart)
      {
        selectStart = -1;
      }

      int orderByStart = compare.IndexOf(originalCommand, "order by ", CompareOptions.IgnoreCase);
      int whereStart = compare.IndexOf(originalCommand, " where ", CompareOptions.IgnoreCase);

      if (selectStart >= 0)
      {
        if (selectStart >= 0)
        {
          selectStart += "select ".Length;
        }

        int fromStart = compare.IndexOf(originalCommand, " from ", CompareOptions.IgnoreCase);
        if (fromStart >= 0)
        {
          // selectStart already points past "select ". For "SELECT a, b FROM t" this gives
          // fromStart 11 and length 4, so the field list is "a, b" and the columns are a and b.
          int selectLength = fromStart-selectStart;

          if (selectLength > 0)
          {
            this.select = originalCommand.Substring(selectStart, selectLength).Trim();
            string[] toks = this.select.Split(new char[] {','});
            if (toks.Length > 0 && toks[0].Trim() != "*")
            {
              this.columnNames = new ArrayList();
              foreach (string t in toks)
              {
                this.columnNames.Add(t.Trim());
              }
            }
          }

          fromStart += " from ".Length;

          int tableLength = -1;

          // The table name ends at WHERE, or else at ORDER BY, or else at the end of the text.
          if (whereStart >= 0)
          {
            tableLength = whereStart - fromStart;
          }
          else if (orderByStart >= 0)
          {
            tableLength = orderByStart - fromStart;
          }
          else
          {
            // table name goes to end of string
            tableLength = originalCommand.Length - fromStart;
          }

          if (tableLength > 0)
          {
            this.selectedTable = originalCommand.Substring(fromStart, tableLength).Trim();
          }
        }
      }

      if (whereStart >= 0)
      {
        whereStart += " where ".Length;
      }

      // With neither SELECT nor WHERE, the whole text up to ORDER BY is the filter. For "Age > 5
      // order by Name", the filter is "Age > 5" and the sort is "Name".
      if (selectStart < 0 && whereStart < 0)
      {
        whereStart = 0;
      }

      if (whereStart >= 0)
      {
        int whereLength = -1;

        if (orderByStart >= 0)
        {
          whereLength = orderByStart-whereStart;
        }
        else
        {
          whereLength = originalCommand.Length - whereStart;
        }

        if (whereLength > 0)
        {
          this.where = originalCommand.Substring(whereStart, whereLength).Trim();
        }
      }

      if (orderByStart >= 0)
      {
        // Everything after ORDER BY goes unchanged to DataView.Sort, which expects the form "col
        // ASC, col2 DESC".
        this.orderBy = originalCommand.Substring(orderByStart + "order by ".Length).Trim();
      }
    }

    private DataSet ExecuteDatasetQuery()
    {
      DataSet data = new DataSet();

      data.ReadXml(this.command.Source.ConnectionString);

      if (this.command.CommandText.Length < 1)
      {
        return data;
      }

      // With no tables there is nothing to filter, so the loaded DataSet is returned as it is.
      if (data.Tables.Count < 1)
      {
        return data;
      }

      ParseQuery();

      // find the right table
      DataTable result = null;
      if (this.selectedTable != null)
      {
        result = data.Tables[this.selectedTable];
      }

      // A missing or unknown table name falls back to the first table.
      if (result == null)
      {
        // no matching table, so use the first table
        result = data.Tables[0];
      }

      if (this.where != null)
      {
        // RowFilter and Sort use DataColumn expression syntax, which is why ParseQuery quotes
        // parameter values in single quotes and doubles any quote inside them.
        result.DefaultView.RowFilter = this.where;
      }

      if (this.orderBy != null)
      {
        result.DefaultView.Sort = this.orderBy;
      }

      DataSet results = new DataSet();

      if (this.columnNames == null)
      {
        // Clone copies only the schema, not the rows. The rows are added below from the view, so
        // they arrive filtered and sorted.
        results.Tables.Add(result.Clone());
      }
      else
      {
        // just copy the columns we need
        DataTable t = new DataTable(this.selectedTable);

        foreach (string name in this.columnNames)
        {
          DataColumn col = result.Columns[name];
          // Names not found in the source table are skipped, so the result can have fewer columns
          // than were requested.
          if (col != null)
          {
            // The column's Expression is copied too, so computed columns stay computed.
            t.Columns.Add(name, col.DataType, col.Expression);
          }
        }

        results.Tables.Add(t);
      }

      // Iterating DefaultView yields only the rows that pass the filter, in sort order. ImportRow
      // matches columns by name, so columns the target lacks are dropped.
      foreach (DataRowView row in result.DefaultView)
      {
        results.Tables[0].ImportRow(row.Row);
      }

      return results;
    }

    #endregion

    #region ClientBase Overrides

    public override DataSet ExecuteQuery()
    {
      // Only the XPath command type takes the XPath route; every other type is read as the
      // SQL-like text that ParseQuery handles.
      if (this.command.CommandType == DataCommandType.XPath)
      {
        return ExecuteXPathQuery();
      }
      else
      {
        return ExecuteDatasetQuery();
      }
    }

    #endregion
  }
}
