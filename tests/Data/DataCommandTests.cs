/*
 * Exercises DataCommand end to end: each test builds a command from a KnownProvider, a connection
 * string and a query text, adds parameters and checks the first table of the DataSet that
 * ExecuteQuery returns. Queries run against an XML file written into a TempFolder, a SQLite
 * database reached through ODBC, and the system clock. The last tests cover XML round trips,
 * cloning, value equality, saved DataSource records and Parameter formatting. Parameters keep the
 * order of the AddParameter calls, and the positional ODBC test depends on that order.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Xml;
using Privifen.Library.Data;
using Xunit;

namespace Privifen.Tests.Data
{
	public class DataCommandTests
	{
		/// <summary>
		/// Three Team rows chosen so each query has a distinct answer: Period 2 holds Home (21) and
		/// Guest (14), and Period 1 holds only Away (30), so filtering on Period 2 and sorting by
		/// Name gives Guest before Home.
		/// </summary>
		internal const string Scores =
			"<Scores>" +
			"<Team><Name>Home</Name><Points>21</Points><Period>2</Period></Team>" +
			"<Team><Name>Guest</Name><Points>14</Points><Period>2</Period></Team>" +
			"<Team><Name>Away</Name><Points>30</Points><Period>1</Period></Team>" +
			"</Scores>";

		/// <summary>
		/// Reads one column of the first table as strings in row order, so the assertions check
		/// ordering as well as values.
		/// </summary>
		private static string[] Column(DataSet data, string column)
		{
			return data.Tables[0].Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
		}

		[Fact]
		public void XmlFileProviderSelectsFiltersAndSorts()
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = folder.File("scores.xml", Scores);
				// The @period placeholder takes the value of the parameter named period; the
				// expected output shows that both the WHERE filter and ORDER BY Name apply, and
				// that only the two listed columns come back.
				DataCommand select = new DataCommand(KnownProvider.XmlFile, file, "SELECT Name, Points FROM Team WHERE Period = @period ORDER BY Name");
				select.AddParameter("period", 2);
				DataSet result = select.ExecuteQuery();
				Assert.Equal(new[] { "Guest", "Home" }, Column(result, "Name"));
				Assert.Equal(new[] { "Name", "Points" }, result.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));

				// SELECT * keeps all three child elements of Team as columns; ordering by Points
				// DESC gives 30, 21, 14, that is Away, Home, Guest.
				DataSet all = new DataCommand(KnownProvider.XmlFile, file, "SELECT * FROM Team ORDER BY Points DESC").ExecuteQuery();
				Assert.Equal(new[] { "Away", "Home", "Guest" }, Column(all, "Name"));
				Assert.Equal(3, all.Tables[0].Columns.Count);

				// A bare condition with no SELECT is accepted as well and returns only the
				// matching rows; only Away matches, with Points 30.
				DataSet filtered = new DataCommand(KnownProvider.XmlFile, file, "Name = 'Away'").ExecuteQuery();
				Assert.Equal(new[] { "30" }, Column(filtered, "Points"));

				// A quote stays inside its literal, and @team does not take the start of @teamPeriod.
				DataCommand quoted = new DataCommand(KnownProvider.XmlFile, folder.File("quoted.xml", Scores.Replace("Away", "O'Neil")), "SELECT Points FROM Team WHERE Name = @team OR Period = @teamPeriod");
				quoted.AddParameter("team", "O'Neil");
				// No row has Period 9, so the single 30 can come only from the Name match on
				// O'Neil.
				quoted.AddParameter("teamPeriod", 9);
				Assert.Equal(new[] { "30" }, Column(quoted.ExecuteQuery(), "Points"));
			}
		}

		[Fact]
		public void XmlFileProviderRunsXPathWithParameters()
		{
			using (TempFolder folder = new TempFolder())
			{
				// In XPath mode placeholders are written in braces instead of with @; {period}
				// becomes 2, and with no sort the rows come back in document order, Home then
				// Guest.
				DataCommand xpath = new DataCommand(KnownProvider.XmlFile, folder.File("scores.xml", Scores), "//Team[Period={period}]", DataCommandType.XPath);
				xpath.AddParameter("period", 2);
				Assert.Equal(new[] { "Home", "Guest" }, Column(xpath.ExecuteQuery(), "Name"));

				// A root element with a prefix.
				string prefixed = folder.File("prefixed.xml", Scores.Replace("<Scores>", "<s:Scores xmlns:s=\"urn:scores\">").Replace("</Scores>", "</s:Scores>"));
				// The Team elements stay unprefixed under the prefixed root, so //Team still
				// reaches them and the Away row yields Points 30.
				DataCommand command = new DataCommand(KnownProvider.XmlFile, prefixed, "//Team[Name={name}]", DataCommandType.XPath);
				command.AddParameter("name", "Away");
				Assert.Equal(new[] { "30" }, Column(command.ExecuteQuery(), "Points"));
			}
		}

		[Fact]
		public void OdbcProviderQueriesADatabaseWithPositionalParameters()
		{
			using (TempFolder folder = new TempFolder())
			{
				// The test needs an ODBC driver registered as SQLite3; the database file lives in
				// the temp folder and is removed with it.
				string connection = "Driver=SQLite3;Database=" + folder.File("scores.db");
				using (OdbcConnection setup = new OdbcConnection(connection))
				{
					setup.Open();
					using (OdbcCommand create = new OdbcCommand("CREATE TABLE scores (name TEXT, points INTEGER)", setup))
						create.ExecuteNonQuery();
					// Seeds the table directly through ODBC, apart from DataCommand, with one
					// parameterized insert per row.
					foreach (object[] row in new[] { new object[] { "Home", 21 }, new object[] { "Guest", 14 }, new object[] { "Away", 30 } })
						using (OdbcCommand insert = new OdbcCommand("INSERT INTO scores VALUES (?, ?)", setup))
						{
							insert.Parameters.AddWithValue("name", row[0]);
							insert.Parameters.AddWithValue("points", row[1]);
							insert.ExecuteNonQuery();
						}
				}

				// The ? placeholders bind by position, so the names given to AddParameter do not
				// matter, only the call order: minimum 15 fills the first and excluded Home the
				// second. Home 21 and Away 30 pass points > 15, Home is excluded, and Away is
				// left.
				DataCommand command = new DataCommand(KnownProvider.OdbcDatabase, connection, "SELECT name, points FROM scores WHERE points > ? AND name <> ? ORDER BY name");
				command.AddParameter("minimum", 15);
				command.AddParameter("excluded", "Home");
				Assert.Equal(new[] { "Away" }, Column(command.ExecuteQuery(), "name"));
			}
		}

		[Fact]
		public void DateTimeProviderAnswersTheCurrentTime()
		{
			DateTime before = DateTime.Now;
			// SystemDateTime takes no connection or query text, so both are null; it answers with
			// one row whose first value is the current DateTime.
			DataSet now = new DataCommand(KnownProvider.SystemDateTime, null, null).ExecuteQuery();
			DateTime answered = (DateTime)Assert.Single(now.Tables[0].Rows.Cast<DataRow>())[0];
			// Bounding the answer by readings taken before and after the call avoids a fixed
			// tolerance.
			Assert.InRange(answered, before, DateTime.Now);
		}

		[Fact]
		public void CommandsGoToXmlAndBackWithTheirParameters()
		{
			// This SqlServer command is never executed; it only feeds serialization, cloning and
			// equality.
			DataCommand command = new DataCommand(KnownProvider.SqlServer, "Server=scores", "SELECT * FROM Team WHERE Period = @period");
			command.AddParameter("period", 2);
			command.AddParameter("team", "Home");
			command.QueryInterval = 5;
			command.Source.DidName = "scores";

			// The == operator compares by value, so the copy read back from XML equals the
			// original and has the same hash code; parameter order survives, with team still
			// second.
			DataCommand read = DataCommand.FromXmlString(command.ToXmlString(true));
			Assert.True(read == command);
			Assert.Equal(2, read.Parameters.Count);
			Assert.Equal("team", read.Parameters[1].ParameterName);
			Assert.Equal("scores", read.Source.DidName);
			Assert.Equal(command.GetHashCode(), read.GetHashCode());

			// Clone copies the parameters instead of sharing them, so setting the clone's period
			// to 3 leaves the original unchanged and makes the two unequal.
			DataCommand clone = command.Clone();
			Assert.True(clone == command);
			Assert.NotSame(command.Parameters[0], clone.Parameters[0]);
			clone.Parameters[0].ParameterValue = 3;
			Assert.False(clone == command);
			// Parameters.ToString joins the name=value pairs with & in their order.
			Assert.Equal("period=2&team=Home", command.Parameters.ToString());

			// Typed parameter values come back typed from a node as well.
			command.Parameters[0].ParameterValue = new DateTime(2020, 5, 1);
			XmlDocument document = new XmlDocument();
			document.LoadXml(command.ToXmlString());
			// FromXmlNode reads the same XML from a loaded element and gives back a DateTime
			// value, not its text.
			Assert.Equal(new DateTime(2020, 5, 1), DataCommand.FromXmlNode(document.DocumentElement).Parameters[0].ParameterValue);
		}

		[Fact]
		public void DataSourcesAreSavedAndLoadedByName()
		{
			// A unique name keeps the persisted file apart from other runs; the finally block
			// deletes it through GetPersistPath.
			string name = "test-" + Guid.NewGuid().ToString("N");
			DataSource source = new DataSource { Provider = KnownProvider.XmlFile, ConnectionString = "scores.xml", DidName = "scores" };
			source.DataFileDownloads.Add("scores.xml");
			source.Save(name);
			try
			{
				DataSource loaded = DataSource.Load(name);
				// Load sets Name to the name the source was saved under, and the loaded source
				// compares equal to the saved one.
				Assert.Equal(name, loaded.Name);
				Assert.True(loaded == source);
				Assert.Contains(DataSource.GetSystemDataSources(), s => s.Name == name);
				// A name that was never saved loads as null rather than throwing.
				Assert.Null(DataSource.Load("missing-" + name));
			}
			finally
			{
				File.Delete(DataSource.GetPersistPath(name));
			}
		}

		[Fact]
		public void KnownProvidersAndParameterValues()
		{
			// IsKnownProvider accepts a registered provider name and rejects an unknown name or
			// the empty string.
			Assert.True(KnownProvider.IsKnownProvider("Database.ODBC"));
			Assert.False(KnownProvider.IsKnownProvider("database.unknown"));
			Assert.False(KnownProvider.IsKnownProvider(""));

			// Array values become one string joined by ArraySeparator, which is | unless set, as
			// with ; for the ArrayList. A scalar such as 7 comes back unchanged as an int, and
			// ToString writes name=joined value.
			Assert.Equal("1|2|3", new Parameter("ids", new[] { 1, 2, 3 }).ToQueryValue());
			Assert.Equal("a;b", new Parameter("names", new ArrayList { "a", "b" }) { ArraySeparator = ';' }.ToQueryValue());
			Assert.Equal(7, new Parameter("id", 7).ToQueryValue());
			Assert.Equal("ids=1|2", new Parameter("ids", new[] { 1, 2 }).ToString());
		}
	}
}
