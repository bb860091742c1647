/*
 * Tests the V7000 INI-style file classes: the control page, the module file and the stats
 * interface file. Each test writes a sample file into a temp folder and loads it. It checks the
 * parsed values and defaults, saves in place or under a new name, and loads again to check the
 * round trip.
 */
using System.Collections.Generic;
using System.IO;
using Privifen.V7000.INI;
using Privifen.V7000.StatsInterface;
using Xunit;

namespace Privifen.Tests.V7000
{
	public class IniFileTests
	{
		[Fact]
		public void ControlPageLoadsButtonsAndSavesThemBack()
		{
			using (TempFolder folder = new TempFolder())
			{
				// Section and key names of another case, as the Windows profile functions accept.
				string file = folder.File("page.dcp",
					"[configuration]\nservice = Scores\nSIGN=Main\nGRIDROWS=2\nGRIDCOLS=2\nREQUESTPORT=5000\nSIGNCOLOR=3\n" +
					"[CELL1]\nNAME=Intro\nTYPE=Play Sequence\nCATEGORY=Game\nPATH=c:\\seq\\intro.seq\nMODE=Loop\n" +
					"[CELL2]\nNAME=Window\nTYPE=Window Control\nCATEGORY=Game\nMODE=Show\nWINDOWNUMBER=4\nROW=1\nCOL=2\n" +
					"[CELL3]\nNAME=Nothing\nTYPE=play sequence\n" +
					"[CELL4]\nNAME=Script\nTYPE=Scripting\nCATEGORY=Misc\nPATH=run.vbs\n");

				V7K_DCP page = new V7K_DCP();
				// Load with a path remembers it, so the later Load and Save without arguments use
				// the same file.
				page.Load(file);

				Assert.Equal("Scores", page.Service);
				Assert.Equal(2, page.GridRows);
				Assert.Equal(5000, page.RequestPort);
				Assert.Equal(3, page.SignColorTech);
				// SIGNCOLOR=3 sets SignColorTech; SignPixelTech is absent from the file and stays
				// 0.
				Assert.Equal(0, page.SignPixelTech);
				// The third cell's TYPE is not an exact match: it loads as a plain None button in its own slot.
				Assert.Equal(4, page.Cells.Count);
				// Cells follow the order of the CELL1 to CELL4 sections.
				V7PlaySeqButton play = Assert.IsType<V7PlaySeqButton>(page.Cells[0]);
				Assert.Equal("c:\\seq\\intro.seq", play.Filepath);
				V7WindowControlButton window = Assert.IsType<V7WindowControlButton>(page.Cells[1]);
				// WINDOWNUMBER, ROW and COL map to WndNumber, Row and Column.
				Assert.Equal(new[] { 4, 1, 2 }, new[] { window.WndNumber, window.Row, window.Column });
				Assert.Equal(V7ButtonType.None, Assert.IsType<V7K_Button>(page.Cells[2]).BtnType);
				Assert.Equal("run.vbs", Assert.IsType<V7ScriptingButton>(page.Cells[3]).Filepath);

				// Saved in place and loaded again into the same page, every cell keeps its slot.
				List<V7K_Button> cells = new List<V7K_Button>(page.Cells);
				page.Save();
				page.Load();
				Assert.Equal(cells, page.Cells);

				// Changing Filename before Save writes a copy and leaves the original file
				// untouched.
				page.Filename = folder.File("copy.dcp");
				page.Save();
				V7K_DCP copy = new V7K_DCP();
				copy.Load(page.Filename);
				// Sign from SIGN=Main survives the save and reload.
				Assert.Equal("Main", copy.Sign);
				Assert.Equal(page.Cells, copy.Cells);
			}
		}

		[Fact]
		public void ModuleFileLoadsAndSaves()
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = folder.File("module.vmd",
					"[Module]\nPitch=16\nRows=16\nCols=32\nGen=3\n[Interleave]\nType=3\nRowCount=4\nColCount=1\nMatrix_A1=1\nMatrix_A2=0\nMatrix_B1=2\nMatrix_B2=1\n");
				// The constructor only stores the path; until Load runs, InterleaveRowCount keeps
				// its default of 2.
				V7K_VMD module = new V7K_VMD(file);
				Assert.Equal(2, module.InterleaveRowCount);
				module.Load();
				// Pitch=16 is read as a double.
				Assert.Equal(16d, module.ModulePitch);
				Assert.Equal(32, module.ModuleColumns);
				Assert.Equal(3, module.ModuleGeneration);
				// RowCount=4 from the file replaces the default.
				Assert.Equal(4, module.InterleaveRowCount);
				Assert.Equal(2, module.Matrix_B1);

				module.ModuleRows = 8;
				module.FileName = folder.File("saved.vmd");
				module.Save();
				// A parameterless instance loads once FileName is set.
				V7K_VMD saved = new V7K_VMD();
				saved.FileName = module.FileName;
				saved.Load();
				Assert.Equal(8, saved.ModuleRows);
				// Values the test never changed, such as the column count and Matrix_B2, are
				// written out by Save too.
				Assert.Equal(1, saved.InterleaveColCount);
				Assert.Equal(1, saved.Matrix_B2);
			}
		}

		[Fact]
		public void StatsInterfaceLoadsFormatsAndFieldsAndSavesThemBack()
		{
			using (TempFolder folder = new TempFolder())
			{
				// A format line is a name followed by tab-separated fields, with parentheses
				// marking an optional one; Format2 has no tabs and so no fields. A field line has
				// four comma-separated parts.
				string file = folder.File("stats.ini",
					"[Configuration]\nComboBox1Label=Visitor:\nRequestCommand=802\n" +
					"[Formats]\nCount=2\nFormat1=Main\tHome\t(Guest)\nFormat2=Empty\n" +
					"[FieldParams]\nCount=2\nField1=Score, 3, 0, 3\nField2=Bad\n");
				V7K_StatsInterfaceIni stats = new V7K_StatsInterfaceIni();
				stats.Filename = file;
				stats.Load();

				Assert.Equal("Visitor:", stats.Configuration.ComboBox1Label);
				// ComboBox2Label is absent from the file and keeps its default "Home:".
				Assert.Equal("Home:", stats.Configuration.ComboBox2Label);
				Assert.Equal(802, stats.Configuration.RequestCommand);
				Assert.Equal(2, stats.Formats.Length);
				Assert.Equal("Main", stats.Formats[0].Name);
				Assert.Equal(new[] { "Home", "Guest" }, new[] { stats.Formats[0].Fields[0].Name, stats.Formats[0].Fields[1].Name });
				Assert.False(stats.Formats[0].Fields[0].Optional);
				// The parentheses are stripped from "(Guest)" and turned into Optional.
				Assert.True(stats.Formats[0].Fields[1].Optional);
				Assert.Empty(stats.Formats[1].Fields);
				Assert.Equal("Score", stats.FieldParams[0].FieldIdentifier);
				Assert.Equal(3, stats.FieldParams[0].MaxFieldLength);
				// The third part, "0", becomes ControlText and the fourth, 3, becomes ControlSize,
				// checked after the reload.
				Assert.Equal("0", stats.FieldParams[0].ControlText);
				// Fewer than four parts keep the defaults.
				Assert.Equal("", stats.FieldParams[1].FieldIdentifier);

				stats.Filename = folder.File("saved.ini");
				// Save writes to the new Filename, and that file is read back by a fresh instance.
				stats.Save();
				V7K_StatsInterfaceIni saved = new V7K_StatsInterfaceIni();
				saved.Filename = stats.Filename;
				saved.Load();
				// Save writes a tab after the last field; it is read back trimmed.
				Assert.Equal(2, saved.Formats[0].Fields.Length);
				Assert.True(saved.Formats[0].Fields[1].Optional);
				Assert.Equal("Guest", saved.Formats[0].Fields[1].Name);
				// ControlSize 3 and RequestCommand 802 survive the round trip.
				Assert.Equal(3, saved.FieldParams[0].ControlSize);
				Assert.Equal(802, saved.Configuration.RequestCommand);
			}
		}
	}
}
