using System;
using Org.Mentalis.Files;

namespace Privifen.V7000.INI
{
    /// <summary>
    /// Object representation of a module definition (ini) file.
    /// </summary>
    public class V7K_VMD
    {
        #region Local Variables

        private const string _Module = "Module";
        private const string _Interleave = "Interleave";

        private IniReader Reader;
        #endregion

        #region Properties

        /// <summary>
        /// Determines number of LEDs that will exist vertically within a single module.
        /// </summary>
        public int ModuleRows { get; set; }
        /// <summary>
        /// Determines number of LEDs that will exist horizontally within a single module.
        /// </summary>
        public int ModuleColumns { get; set; }
        /// <summary>
        /// Determines spacing between LEDs in both VERTICAL and HORIZONTAL directions within a module.
        /// Some modules may have differing pitch values between vertical and horizontal spacing.
        /// </summary>
        public double ModulePitch { get; set; }
        /// <summary>
        /// Determines the generation of driver IC's utilized within the module - relates to module type.
        /// -- 0 = XBM
        /// -- 1 = G2 XBM Monochrome
        /// -- 2 = G2 XBM Tri-Color
        /// -- 3 = L10 G18i (fast refresh)
        /// -- 4 = L10 G18 (slow refresh - not used)
        /// </summary>
        public int ModuleGeneration { get; set; }
        /// <summary>
        /// Defines that an interleave exists within a module and the type of interleave that is being used.
        /// -- 0 = No Interleave
        /// -- 1 = Reflection Interleave - horizontal axis
        /// -- 2 = Reflection Interleave - vertical axis
        /// -- 3 = Virtual Interleave - Standard Virtual Interleave with matrix
        /// </summary>
        public int InterleaveType { get; set; }
        /// <summary>
        /// Defines number of times an interleave repeats itself in the vertical direction within a module.
        /// This setting will be used in conjunction with InterleaveType and "InterleaveColumnCount" to determine the interleave size.
        /// </summary>
        public int InterleaveRowCount { get; set; }
        /// <summary>
        /// Defines number of times an interleave repeats itself in the horizontal direction within a module.
        /// This setting will be used in conjunction with InterleaveType and "InterleaveRowCount" to determine the interleave size.
        /// </summary>
        public int InterleaveColCount { get; set; }
        /// <summary>
        /// Row number found in Interleave Matrix for single interleave combination.
        /// ---------------
        ///  0 |  1 |  2 |
        /// .............|
        ///  3 |  4 |  5 |
        /// </summary>
        public int Matrix_A1 { get; set; }
        /// <summary>
        /// Column number found in Interleave Matrix for single interleave combination.
        /// ---------------
        ///  0 |  1 |  2 |
        /// .............|
        ///  3 |  4 |  5 |
        /// </summary>
        public int Matrix_A2 { get; set; }
        /// <summary>
        /// Row number found in Interleave Matrix for single interleave combination.
        /// ---------------
        ///  0 |  1 |  2 |
        /// .............|
        ///  3 |  4 |  5 |
        /// </summary>
        public int Matrix_B1 { get; set; }
        /// <summary>
        /// Column number found in Interleave Matrix for single interleave combination.
        /// ---------------
        ///  0 |  1 |  2 |
        /// .............|
        ///  3 |  4 |  5 |
        /// </summary>
        public int Matrix_B2 { get; set; }
        /// <summary>
        /// Folder and file name of file to modify when calling Load or Save.
        /// </summary>
        public string FileName { get { return Reader.Filename; } set { Reader.Filename = value; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Without a file name, FileName must be set before Load or Save is used.
        /// </summary>
        public V7K_VMD()
        {
            Reader = new IniReader();
            SetDefaults();
        }
        /// <summary>
        /// The file name is handed straight to the reader. Nothing is read until Load is called.
        /// </summary>
        public V7K_VMD(String Filename)
        {
            Reader = new IniReader(Filename);
            SetDefaults();
        }

        /// <summary>
        /// Only generation and interleave get defaults. Rows, columns, pitch and the matrix
        /// positions stay zero until Load is called. The 2 by 2 interleave count applies only until
        /// a file is loaded.
        /// </summary>
        private void SetDefaults()
        {
            ModuleGeneration = 0;
            InterleaveType = 0;
            InterleaveRowCount = 2;
            InterleaveColCount = 2;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads the Module and Interleave sections into the properties, overwriting every value,
        /// including the defaults.
        /// </summary>
        public void Load()
        {
            // Every key is read without a default of its own, so the values set by SetDefaults are
            // replaced on every Load. Pitch is parsed with the current culture, which must match
            // the culture Save wrote it in. For example, "2.5" and "2,5" are read differently
            // depending on the decimal separator.
            ModulePitch = Convert.ToDouble(Reader.ReadString(_Module, "Pitch"));
            ModuleRows = Reader.ReadInteger(_Module, "Rows");
            ModuleColumns = Reader.ReadInteger(_Module, "Cols");
            ModuleGeneration = Reader.ReadInteger(_Module, "Gen");
            InterleaveType = Reader.ReadInteger(_Interleave, "Type");
            InterleaveRowCount = Reader.ReadInteger(_Interleave, "RowCount");
            InterleaveColCount = Reader.ReadInteger(_Interleave, "ColCount");
            Matrix_A1 = Reader.ReadInteger(_Interleave, "Matrix_A1");
            Matrix_A2 = Reader.ReadInteger(_Interleave, "Matrix_A2");
            Matrix_B1 = Reader.ReadInteger(_Interleave, "Matrix_B1");
            Matrix_B2 = Reader.ReadInteger(_Interleave, "Matrix_B2");
        }

        /// <summary>
        /// Writes every property back under the same section and key names that Load reads, so a
        /// save followed by a load reproduces the values for the same culture.
        /// </summary>
        public void Save()
        {
            // Pitch is formatted with the current culture, so a file saved on a machine with a
            // comma decimal separator holds "2,5" rather than "2.5".
            Reader.Write(_Module, "Pitch", ModulePitch.ToString());
            Reader.Write(_Module, "Rows", ModuleRows.ToString());
            Reader.Write(_Module, "Cols", ModuleColumns.ToString());
            Reader.Write(_Module, "Gen", ModuleGeneration.ToString());
            Reader.Write(_Interleave, "Type", InterleaveType.ToString());
            Reader.Write(_Interleave, "RowCount", InterleaveRowCount.ToString());
            Reader.Write(_Interleave, "ColCount", InterleaveColCount.ToString());
            Reader.Write(_Interleave, "Matrix_A1", Matrix_A1.ToString());
            Reader.Write(_Interleave, "Matrix_A2", Matrix_A2.ToString());
            Reader.Write(_Interleave, "Matrix_B1", Matrix_B1.ToString());
            Reader.Write(_Interleave, "Matrix_B2", Matrix_B2.ToString());
        }
        #endregion
    }

    public enum V7ButtonType
    {
        None,
        PlaySequence,
        WindowControl,
        Scripting
    }
}
