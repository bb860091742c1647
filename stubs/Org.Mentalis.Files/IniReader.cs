// Stand-in for the outside class Org.Mentalis.Files.IniReader, which can't be had here: a small
// replacement with only the members that Privifen.V7000 calls. The INI file work is handed on to
// the ini-parser-netstandard package. As with the Windows profile-file functions that the callers
// were written against, section and key names match without case, values are read trimmed and
// every Write is saved to the file at once, creating the file and the section when absent.
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace Org.Mentalis.Files
{
	public class IniReader
	{
		public IniReader() {}

		public IniReader(string file)
		{
			Filename = file;
		}

		public string Filename { get; set; }

		public string ReadString(string section, string key, string defVal)
		{
			SectionData sectionData = Load().Sections.GetSectionData(section);
			if (sectionData == null || !sectionData.Keys.ContainsKey(key))
				return defVal;
			return (sectionData.Keys[key] ?? "").Trim();
		}

		public string ReadString(string section, string key)
		{
			return ReadString(section, key, "");
		}

		public int ReadInteger(string section, string key, int defVal)
		{
			int value;
			return int.TryParse(ReadString(section, key, null), out value) ? value : defVal;
		}

		public int ReadInteger(string section, string key)
		{
			return ReadInteger(section, key, 0);
		}

		public void Write(string section, string key, string value)
		{
			IniData data = Load();
			data.Sections.AddSection(section);
			data[section][key] = value;
			CreateParser().WriteFile(Filename, data, new UTF8Encoding(false));
		}

		public void Write(string section, string key, int value)
		{
			Write(section, key, value.ToString());
		}

		private IniData Load()
		{
			if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
				return new IniDataCaseInsensitive();
			return CreateParser().ReadFile(Filename);
		}

		private static FileIniDataParser CreateParser()
		{
			FileIniDataParser parser = new FileIniDataParser();
			parser.Parser.Configuration.CaseInsensitive = true;
			parser.Parser.Configuration.AllowDuplicateKeys = true;
			parser.Parser.Configuration.AllowDuplicateSections = true;
			parser.Parser.Configuration.SkipInvalidLines = true;
			parser.Parser.Configuration.AssigmentSpacer = "";
			return parser;
		}
	}
}
