using Org.Mentalis.Files;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privifen.V7000.StatsInterface
{
    /// <summary>
    /// Individual format definition as detailed within the configuration file.
    /// </summary>
    public class V7K_SII_Format_Field
    {
        /// <summary>
        /// Name of the format field.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Boolean value that indicates whether the field is optional.
        /// </summary>
        public bool Optional { get; set; }
        public V7K_SII_Format_Field()
        {
            Name = "";
            Optional = false;
        }
    }
    /// <summary>
    /// Individual format definition as detailed within the configuration file.
    /// </summary>
    public class V7K_SII_Format
    {
        /// <summary>
        /// Name of the display format.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// List of individual fields that make up the format of the display.
        /// </summary>
        public V7K_SII_Format_Field[] Fields { get; set; }
        public V7K_SII_Format()
        {
            Name = "";
            Fields = new V7K_SII_Format_Field[0];
        }
    }
    /// <summary>
    /// Individual format definition as detailed within the configuration file.
    /// </summary>
    public class V7K_SII_FieldParam
    {
        /// <summary>
        /// Field identifier that must match the identifier defined within the format.
        /// </summary>
        public string FieldIdentifier { get; set; }
        /// <summary>
        /// Number of characters wide that the control will be on screen when displayed.
        /// </summary>
        public int ControlSize { get; set; }
        /// <summary>
        /// Text to be displayed within the control makeup when the screen is first loaded.
        /// </summary>
        public string ControlText { get; set; }
        /// <summary>
        /// Maximum number of characters that may be entered into the field for display.
        /// </summary>
        public int MaxFieldLength { get; set; }
        public V7K_SII_FieldParam()
        {
            FieldIdentifier = "";
            ControlSize = 0;
            ControlText = "";
            MaxFieldLength = 0;
        }
    }
    /// <summary>
    /// Object representation of the stats interface configuration (ini) file.
    /// </summary>
    public class V7K_StatsInterfaceIni
    {
        #region Private Variables

        /// <summary>
        /// One reader serves both Load and Save, so Filename must be set before either call.
        /// </summary>
        private IniReader iniFile = new IniReader();

        private const string c_Configuration = "Configuration";
        private const string c_Formats = "Formats";
        private const string c_FieldParams = "FieldParams";
        #endregion

        #region Properties

        /// <summary>
        /// Folder and filename of ini file on local computer.
        /// </summary>
        public string Filename { get { return iniFile.Filename; } set { iniFile.Filename = value; } }
        /// <summary>
        /// Name of the display that will appear at the top of the dialog.
        /// </summary>
        public string InterfaceName { get; set; }
        /// <summary>
        /// List of configuration settings that can be defined within the ini file.
        /// </summary>
        public V7K_SII_Configuration Configuration { get; set; }
        /// <summary>
        /// List of display formats that define the combination of individual fields to be displayed.
        /// </summary>
        public V7K_SII_Format[] Formats { get; set; }
        /// <summary>
        /// List of individual field definitions that will be displayed onscreen when using stat interface.
        /// </summary>
        public V7K_SII_FieldParam[] FieldParams { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Starts with no formats and no field parameters, so Save before Load writes counts of
        /// zero.
        /// </summary>
        public V7K_StatsInterfaceIni()
        {
            Configuration = new V7K_SII_Configuration();
            Formats = new V7K_SII_Format[0];
            FieldParams = new V7K_SII_FieldParam[0];
        }
        #endregion

        #region Methods

        /// <summary>
        /// Load the values from the specified ini file.
        /// </summary>
        public void Load()
        {
            #region Configuration

            // Each existing value is passed as the default, so keys missing from the file leave
            // the current settings unchanged.
            Configuration.ComboBox1Label = iniFile.ReadString(c_Configuration, "ComboBox1Label", Configuration.ComboBox1Label);
            Configuration.ComboBox2Label = iniFile.ReadString(c_Configuration, "ComboBox2Label", Configuration.ComboBox2Label);
            Configuration.ComboBoxField = iniFile.ReadString(c_Configuration, "ComboBoxField", Configuration.ComboBoxField);
            Configuration.RequestCommand = iniFile.ReadInteger(c_Configuration, "RequestCommand", Configuration.RequestCommand);
            #endregion

            #region Formats

            // Keys are numbered from 1, Format1 to FormatN. Count alone decides how many entries
            // are read, and a missing Count yields no formats.
            int FormatCount = iniFile.ReadInteger(c_Formats, "Count", 0);
            Formats = new V7K_SII_Format[FormatCount];
            for(int i=0; i<FormatCount; i++)
            {
                Formats[i] = new V7K_SII_Format();
                string keyname = string.Format("Format{0}",i+1);
                string formatline = iniFile.ReadString(c_Formats, keyname);
                // Each format line is tab-separated: the format name comes first, then its fields
                // in display order. For example, "Main\tHome\t(Guest)" gives format Main with a
                // required field Home and an optional field Guest.
                string[] values = formatline.Split('\t');
                if (values.Length > 0)
                {
                    Formats[i].Name = values[0];
                    // Every entry after the name becomes a field, so a line holding only a name
                    // gives a format with zero fields.
                    Formats[i].Fields = new V7K_SII_Format_Field[values.Length - 1];
                    for (int j = 0; j < values.Length - 1; j++ )
                    {
                        Formats[i].Fields[j] = new V7K_SII_Format_Field();
                        Formats[i].Fields[j].Name = values[j + 1];
                        if(!string.IsNullOrEmpty(Formats[i].Fields[j].Name) && Formats[i].Fields[j].Name[0] == '(')
                        {
                            Formats[i].Fields[j].Optional = true;
                            // Trim strips every leading and trailing parenthesis, so "(Guest)"
                            // becomes Guest. Only the first character decides whether the field is
                            // optional.
                            Formats[i].Fields[j].Name = Formats[i].Fields[j].Name.Trim("()".ToCharArray());
                        }
                    }
                }
            }
            #endregion

            #region Field Parameters

            int ParameterCount = iniFile.ReadInteger(c_FieldParams, "Count", 0);
            FieldParams = new V7K_SII_FieldParam[ParameterCount];
            for(int i=0; i<ParameterCount; i++)
            {
                FieldParams[i] = new V7K_SII_FieldParam();
                string keyname = string.Format("Field{0}",i+1);
                string keyvalue = iniFile.ReadString(c_FieldParams,keyname);
                // Each field line is comma-separated as identifier, control size, initial text,
                // max length, for example "Score, 3, 0, 3". Because commas split the line, the
                // initial text cannot itself contain a comma without shifting the later values.
                string[] values = keyvalue.Split(',');
                // With fewer than four parts the entry keeps its constructor defaults. Parts after
                // the fourth are ignored.
                if (values.Length >= 4)
                {
                    FieldParams[i].FieldIdentifier = values[0].Trim();
                    // Convert.ToInt32 throws a FormatException when the size or length is not a
                    // whole number, which aborts the rest of Load.
                    FieldParams[i].ControlSize = Convert.ToInt32(values[1].Trim());
                    FieldParams[i].ControlText = values[2].Trim();
                    FieldParams[i].MaxFieldLength = Convert.ToInt32(values[3].Trim());
                }
            }
            #endregion
        }
        /// <summary>
        /// Save the local values displayed within the dialog control.
        /// </summary>
        public void Save()
        {
            #region Configuration

            iniFile.Write(c_Configuration, "ComboBox1Label", Configuration.ComboBox1Label);
            iniFile.Write(c_Configuration, "ComboBox2Label", Configuration.ComboBox2Label);
            iniFile.Write(c_Configuration, "ComboBoxField", Configuration.ComboBoxField);
            iniFile.Write(c_Configuration, "RequestCommand", Configuration.RequestCommand);
            #endregion

            #region Formats

            // Count is written first and must equal the number of FormatN keys, since Load reads
            // exactly Count entries.
            iniFile.Write(c_Formats, "Count", Formats.Length);
            for (int i = 0; i < Formats.Length; i++)
            {
                string keyname = string.Format("Format{0}", i+1);
                StringBuilder sb = new StringBuilder();
                // The name is written first, then each field after a tab. A format with no fields
                // is written as its name alone.
                sb.Append(Formats[i].Name);
                if (Formats[i].Fields.Length > 0)
                {
                    for (int j = 0; j < Formats[i].Fields.Length; j++)
                    {
                        sb.Append("\t");
                        if (Formats[i].Fields[j].Optional)
                        {
                            // Optional fields are wrapped in parentheses, matching the marker that
                            // Load looks for.
                            sb.Append("(" + Formats[i].Fields[j].Name + ")");
                        }
                        else
                        {
                            sb.Append(Formats[i].Fields[j].Name);
                        }
                    }
                }
                iniFile.Write(c_Formats, keyname, sb.ToString());
            }
            #endregion

            #region Field Parameters

            iniFile.Write(c_FieldParams, "Count", FieldParams.Length);
            for (int i = 0; i < FieldParams.Length; i++)
            {
                string keyname = string.Format("Field{0}", i + 1);
                StringBuilder sb = new StringBuilder();
                // Values are written in the same order Load expects: identifier, size, text, max
                // length.
                sb.Append(FieldParams[i].FieldIdentifier);
                sb.Append(",");
                sb.Append(FieldParams[i].ControlSize.ToString());
                sb.Append(",");
                sb.Append(FieldParams[i].ControlText);
                sb.Append(",");
                sb.Append(FieldParams[i].MaxFieldLength.ToString());
                iniFile.Write(c_FieldParams, keyname, sb.ToString());
            }
            #endregion
        }
        #endregion
    }
}
