/*
 * Tests DataInterfaceDefinition, a typed data set that describes queries, their results and their
 * parameters. NewDid starts from the template that LoadNewDid gives, which already holds a data
 * source named Provider1 and one query with a results group plus Result1 and Parameter1 rows. It
 * fills in that query and adds one result and one parameter under it. The tests save this DID in
 * the current format and the version-one format and read it back, build a DID from an ITF
 * template, and find DID files by name in DidFolder.
 */
using System;
using System.IO;
using System.Linq;
using Privifen.Library.Data;
using Privifen.Library.Data.Did;
using Xunit;

namespace Privifen.Tests.Data
{
	public class DidTests
	{
		private static DataInterfaceDefinition NewDid()
		{
			DataInterfaceDefinition did = DataInterfaceDefinition.LoadNewDid();
			// Single requires the template to hold exactly one query; its single results row and
			// parameters row are the parents that the new rows attach to.
			DataInterfaceDefinition.QueryRow query = did.Query.Single();
			query.name = "Scores";
			query.text = "SELECT * FROM Team";
			query.description = "Team scores";
			DataInterfaceDefinition.ResultsRow results = query.GetResultsRows().Single();
			// The later reads confirm the positional values: offset 4, length 3, show true and
			// justification R.
			did.Result.AddResultRow("Points", "Points scored", "string", "21", 4, 3, true, "", "", "", "R", results);
			did.Parameter.AddParameterRow("Period", false, "int", "", query.GetParametersRows().Single());
			return did;
		}

		[Fact]
		public void NewDidSavesAndLoadsTheSameRows()
		{
			using (TempFolder folder = new TempFolder())
			{
				string path = folder.File("scores.did");
				NewDid().Save(path);
				// The saved file has DataInterfaceDefinition as its root element, and
				// IsDidVersionOne tells this format apart from the one SaveAsDid1 writes.
				Assert.Equal("DataInterfaceDefinition", System.Xml.Linq.XDocument.Load(path).Root.Name.LocalName);
				Assert.False(DataInterfaceDefinition.IsDidVersionOne(path));

				DataInterfaceDefinition loaded = new DataInterfaceDefinition();
				loaded.Load(path);
				Assert.Equal("Provider1", loaded.DataSource.Single().Provider);
				DataInterfaceDefinition.QueryRow query = loaded.Query.Single();
				Assert.Equal("SELECT * FROM Team", query.text);
				// NewDid never sets dynamic, so the true value comes from the template or from the
				// loader.
				Assert.True(query.dynamic);
				DataInterfaceDefinition.ResultRow[] results = query.GetResultsRows().Single().GetResultRows();
				Assert.Equal(new[] { "Result1", "Points" }, results.Select(r => r.name));
				Assert.Equal(4u, results[1].offset);
				Assert.Equal("R", results[1].rtdJustification);
				DataInterfaceDefinition.ParameterRow[] parameters = loaded.Parameter.ToArray();
				Assert.Equal(new[] { "Parameter1", "Period" }, parameters.Select(p => p.name));
				Assert.False(parameters[1].optional);
				// Loading restores the relations, so the parameter's ParametersRow leads back to
				// the very same QueryRow object.
				Assert.Same(query, parameters[1].ParametersRow.QueryRow);
			}
		}

		[Fact]
		public void VersionOneFilesAreWrittenAndReadBack()
		{
			using (TempFolder folder = new TempFolder())
			{
				string path = folder.File("scores.did");
				// SaveAsDid1 writes the older format; Load detects the format itself, so the same
				// call reads both.
				NewDid().SaveAsDid1(path);
				Assert.True(DataInterfaceDefinition.IsDidVersionOne(path));

				DataInterfaceDefinition loaded = new DataInterfaceDefinition();
				loaded.Load(path);
				Assert.Equal("Provider1", loaded.DataSource.Single().Provider);
				DataInterfaceDefinition.QueryRow query = loaded.Query.Single();
				Assert.Equal("Scores", query.name);
				Assert.Equal("Team scores", query.description);
				DataInterfaceDefinition.ResultRow points = loaded.Result.Single(r => r.name == "Points");
				Assert.Equal("Points scored", points.description);
				Assert.True(points.show);
				Assert.Equal(4u, points.offset);
				Assert.Equal(3u, points.length);
				Assert.Equal(new[] { "Parameter1", "Period" }, loaded.Parameter.Select(p => p.name));
				Assert.Equal("int", loaded.Parameter.Last().type);

				// A file that is not XML makes Load throw InvalidDataException.
				File.WriteAllText(path, "not xml");
				Assert.Throws<InvalidDataException>(() => new DataInterfaceDefinition().Load(path));
			}
		}

		[Fact]
		public void ItfTemplatesBecomeRtdDids()
		{
			using (TempFolder folder = new TempFolder())
			{
				// Fields are laid out back to back: Home Score takes 0 to 2. ZZCOLOR1, length 4,
				// is not a result itself but splits into EFFECT 1, FONT 1 and COLOR 2 rows named
				// after the next field, Guest. Offsets therefore run 0, 3, 4, 5, 7 and 12, and
				// spaces in names and in the file name become underscores.
				string itf = folder.File("Score Board.itf",
					"[Template]\nNumFields=4\n" +
					"[Field1]\nName=Home Score\nLength=3\nJustify=R\nSample_Text=123\n" +
					"[Field2]\nName=ZZCOLOR1\nLength=4\n" +
					"[Field3]\nName=Guest\nLength=5\n" +
					"[Field4]\nName=RTD_ATTRIBUTES\nLength=2\n");
				DataInterfaceDefinition did = DataInterfaceDefinition.CreateFromItf(itf);

				DataInterfaceDefinition.DataSourceRow source = did.DataSource.Single();
				Assert.Equal("Privifen.Rtd", source.Provider);
				DataInterfaceDefinition.QueryRow query = did.Query.Single();
				Assert.Equal("RtdData", query.name);
				Assert.Equal("Score_Board_Rtd", query.text);
				DataInterfaceDefinition.ResultRow[] results = did.Result.ToArray();
				Assert.Equal(new[] { "Home_Score", "Guest_EFFECT", "Guest_FONT", "Guest_COLOR", "Guest", "RTD_ATTRIBUTES" }, results.Select(r => r.name));
				Assert.Equal(new uint[] { 0, 3, 4, 5, 7, 12 }, results.Select(r => r.offset));
				Assert.Equal(new uint[] { 3, 1, 1, 2, 5, 2 }, results.Select(r => r.length));
				Assert.Equal("R", results[0].rtdJustification);
				Assert.Equal("123", results[0].sampleData);
				// Guest is linked to the colour and effect rows split off before it; those parts
				// and RTD_ATTRIBUTES are hidden, while the real fields are shown.
				Assert.Equal("Guest_COLOR", results[4].rtdColorField);
				Assert.Equal("Guest_EFFECT", results[4].rtdEffectField);
				Assert.False(results[1].show);
				Assert.True(results[4].show);
				Assert.False(results[5].show);

				// CorrectQueryResultsName makes a name unique within the query's results and turns
				// spaces into underscores: Guest is already taken, so it becomes Guest2.
				Assert.Equal("Guest2", did.CorrectQueryResultsName("RtdData", "Guest"));
				Assert.Equal("New_Name", did.CorrectQueryResultsName("RtdData", "New Name"));
			}
		}

		[Fact]
		public void DataSourcesLoadTheirDidByName()
		{
			string name = "test-" + Guid.NewGuid().ToString("N");
			// GetDidPath joins DidFolder with the name plus .did, and DidFolder is expected to
			// exist at this point.
			string path = DataInterfaceDefinition.GetDidPath(name);
			Assert.Equal(Path.Combine(DataInterfaceDefinition.DidFolder, name + ".did"), path);
			Assert.True(Directory.Exists(DataInterfaceDefinition.DidFolder));
			DataSource source = new DataSource { DidName = name };
			// Did stays null until LoadDid is called, even when DidName is set.
			Assert.Null(source.Did);

			NewDid().Save(path);
			try
			{
				source.LoadDid();
				Assert.Equal("Scores", source.Did.Query.Single().name);
				// A source without a DidName has nothing to load, and LoadDid throws
				// InvalidOperationException.
				Assert.Throws<InvalidOperationException>(() => new DataSource().LoadDid());
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
