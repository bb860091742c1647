/*
 * Tests the ITF template reader and RtdBufBuilder on one six-field template. Fields lie end to
 * end: lengths 3, 5, 4, 2, 4, 2 give offsets 0, 3, 8, 12, 14, 18 and a size of 20. Names match
 * without regard to case, and table lookups match names of the form T.table.row.column. The buffer
 * holds the fixed-width record with each field padded and justified, and tracks the range written
 * since the last ClearUpdate.
 */
using System;
using System.Collections.Generic;
using Privifen.V7000.ITF;
using Xunit;

namespace Privifen.Tests.V7000
{
	public class ItfTests
	{
		/// <summary>
		/// Home is right-justified, Guest centred and T.Stats.1.Name left-justified; the fields
		/// with no Justify read as "N".
		/// </summary>
		internal const string Template =
			"[Template]\nNumFields=6\nDescription=Scoreboard\n" +
			"[Field1]\nName=Home\nLength=3\nJustify=R\nSample_Text=123\n" +
			"[Field2]\nName=Guest\nLength=5\nJustify=C\n" +
			"[Field3]\nName=T.Stats.1.Name\nLength=4\nJustify=L\n" +
			"[Field4]\nName=T.Stats.1.Pts\nLength=2\n" +
			"[Field5]\nName=T.Stats.2.Name\nLength=4\n" +
			"[Field6]\nName=T.Stats.A.Pts\nLength=2\n";

		[Fact]
		public void TemplateReaderFindsItemsByNameAndTablePosition()
		{
			using (TempFolder folder = new TempFolder())
			{
				V7K_ITF_READER itf = new V7K_ITF_READER(folder.File("score.itf", Template));

				Assert.Equal("Scoreboard", itf.strDescription);
				// 3+5+4+2+4+2 gives 20.
				Assert.Equal(20, itf.Size);
				// "HOME" finds Home, since lookups ignore case.
				V7K_ITF_Item home = itf.Find("HOME");
				Assert.Equal(0, home.Offset);
				Assert.Equal("R", home.Justify);
				Assert.Equal("123", home.SampleText);
				Assert.Equal(3, itf.Find("guest").Offset);
				Assert.Equal("N", itf.Find("T.Stats.1.Pts").Justify);
				// Table "stats", row 1, column "pts" finds T.Stats.1.Pts at offset 3+5+4=12.
				Assert.Equal(12, itf.Find("stats", 1, "pts").Offset);
				// The row part need not be a number: "a" finds T.Stats.A.Pts at 18.
				Assert.Equal(18, itf.Find("Stats", "a", "PTS").Offset);
				V7K_ITF_Item found;
				Assert.True(itf.TryFind("t.stats.2.name", out found));
				Assert.Equal(14, found.Offset);
				Assert.False(itf.TryFind("Away", out found));
				Assert.Null(found);
				// An unknown name throws ArgumentException, while an unknown table throws exactly
				// Exception.
				Assert.Throws<ArgumentException>(() => itf.Find("Away"));
				Assert.Throws<Exception>(() => itf.Find("Other", 1, "Pts"));
				// Only the first row's items count.
				Assert.Equal(6, itf.GetTableRowSize("stats"));
				// An unknown table gives 0 rather than throwing.
				Assert.Equal(0, itf.GetTableRowSize("Other"));
				// Names come back in file order with their original case.
				Assert.Equal(new[] { "Home", "Guest", "T.Stats.1.Name", "T.Stats.1.Pts", "T.Stats.2.Name", "T.Stats.A.Pts" }, itf.GetNameList());
			}
		}

		[Fact]
		public void RecordBufferJustifiesFieldsAndTracksUpdates()
		{
			using (TempFolder folder = new TempFolder())
			{
				RtdBufBuilder buffer = new RtdBufBuilder(folder.File("score.itf", Template));
				List<DataUpdateArgs> updates = new List<DataUpdateArgs>();
				buffer.UpdateDataEvent += (sender, e) => updates.Add(e);
				// A new buffer is 20 spaces.
				Assert.Equal(new string(' ', 20), buffer.ToString());

				buffer["Home"] = "7";
				buffer["Guest"] = "ab";
				buffer["T.Stats.1.Name"] = "Smithson";
				// A write to an unknown name is ignored and raises no event, so four writes give
				// three updates.
				buffer["Missing"] = "x";

				Assert.Equal("  7", buffer["home"]);
				// "ab" centred in five characters gives one space before and two after; "Smithson"
				// is cut to the four-character field.
				Assert.Equal(" ab  ", buffer.GetData("Guest"));
				Assert.Equal("Smit", buffer.GetData("T.Stats.1.Name"));
				Assert.Equal("", buffer.GetData("Missing"));
				Assert.Equal(3, updates.Count);
				Assert.Equal(" ab  ", updates[1].Data);
				Assert.Equal(3u, updates[1].Offset);
				// After the Name write the updated range runs from 0 to its end at 8+4=12.
				Assert.Equal(12u, updates[2].UpdatedEnd);
				Assert.Equal("  7 ab  Smit", buffer.GetUpdatedData());
				Assert.True(buffer.IsDirty("Guest"));
				// T.Stats.1.Pts starts where the updated range ends.
				Assert.False(buffer.IsDirty("T.Stats.1.Pts"));

				buffer.ClearUpdate();
				Assert.Equal("", buffer.GetUpdatedData());
				Assert.False(buffer.IsDirty("Home"));
				buffer["T.Stats.1.Pts"] = "99";
				// Alone after ClearUpdate, the Pts write makes the range exactly 12 to 14.
				Assert.Equal(new[] { 12u, 14u }, new[] { buffer.UpdatedStart, buffer.UpdatedEnd });
				Assert.Equal("99", buffer.GetUpdatedData());
				Assert.False(buffer.IsDirty("Home"));
				// T.Stats.2.Name starts at 14, where the range ends, so the end is exclusive and
				// it is not dirty.
				Assert.False(buffer.IsDirty("T.Stats.2.Name"));
			}
		}
	}
}
