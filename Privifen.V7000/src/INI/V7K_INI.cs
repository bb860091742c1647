/*
 * Reads and writes an INI-style file that describes a grid of buttons: a CONFIGURATION section of
 * grid and sign settings, then one CELLn section per grid cell. V7K_DCP.Load reads the settings.
 * For each cell it reads the section once with a plain button to learn its TYPE, then reads the
 * same section again into the matching subclass: play-sequence, window-control, scripting, or a
 * plain button for anything else. Save writes the settings and then each button in list order.
 * Each subclass Load and Save calls the base method first and then handles its own keys. Each
 * Equals and GetHashCode combines the base members with the subclass members.
 */
using System;
using System.Collections.Generic;
using Org.Mentalis.Files;

namespace Privifen.V7000.INI
{
    /// <summary>
    /// Base for all grid buttons; it holds the NAME, TYPE and CATEGORY keys that every cell section
    /// carries, and is also the type used for cells whose TYPE is missing or unrecognised.
    /// </summary>
    public class V7K_Button
    {
        /// <summary>
        /// Subclass constructors preset this, but Load overwrites it from the TYPE key, so after
        /// Load it reflects the file rather than the object's class.
        /// </summary>
        public V7ButtonType BtnType { get; set; }
        public string Name { get; set; }
        public string Catagory { get; set; }

        /// <summary>
        /// A plain button is typed None until Load reads a recognised TYPE.
        /// </summary>
        public V7K_Button()
        {
            BtnType = V7ButtonType.None;
        }

        /// <summary>
        /// Reads from the section named by cell, with an empty string as the default for each key.
        /// A subclass that calls this also gets its BtnType reset from the file.
        /// </summary>
        public virtual void Load(string cell, IniReader reader)
        {
            Name = reader.ReadString(cell, "NAME", "");
            string type = reader.ReadString(cell, "TYPE", "");
            // TYPE must match one of these exact strings, case included; anything else loads as
            // None.
            switch (type)
            {
                case "Play Sequence":
                    BtnType = V7ButtonType.PlaySequence;
                    break;
                case "Window Control":
                    BtnType = V7ButtonType.WindowControl;
                    break;
                case "Scripting":
                    BtnType = V7ButtonType.Scripting;
                    break;
                default:
                    BtnType = V7ButtonType.None;
                    break;
            }

            Catagory = reader.ReadString(cell, "CATEGORY", "");
        }

        /// <summary>
        /// Writes the same key names Load reads, so a saved button reads back with the same values.
        /// The reader parameter is used here only for writing.
        /// </summary>
        public virtual void Save(string cell, IniReader reader)
        {
            reader.Write(cell, "NAME", Name);
            // A None button saves an empty TYPE, which loads back as None.
            string type = "";
            switch (BtnType)
            {
                case V7ButtonType.PlaySequence:
                    type = "Play Sequence";
                    break;
                case V7ButtonType.WindowControl:
                    type = "Window Control";
                    break;
                case V7ButtonType.Scripting:
                    type = "Scripting";
                    break;
            }

            reader.Write(cell, "TYPE", type);

            reader.Write(cell, "CATEGORY", Catagory);
        }

        public override bool Equals(object obj)
        {
            V7K_Button button = obj as V7K_Button;

            if (button == null)
            {
                return false;
            }

            if (this.BtnType != button.BtnType)
            {
                return false;
            }

            // Name and Catagory are compared with instance Equals, so a button whose Name or
            // Catagory is null throws here instead of returning false; GetHashCode throws the same
            // way.
            if (!this.Name.Equals(button.Name))
            {
                return false;
            }

            if (!this.Catagory.Equals(button.Catagory))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hashcode = 0;

            // XOR keeps the hash order-independent and is consistent with Equals, which compares
            // the same three members.
            hashcode = hashcode ^ this.BtnType.GetHashCode();
            hashcode = hashcode ^ this.Name.GetHashCode();
            hashcode = hashcode ^ this.Catagory.GetHashCode();

            return hashcode;
        }
    }

    /// <summary>
    /// Play-sequence button: adds the PATH and MODE keys to the base keys.
    /// </summary>
    public class V7PlaySeqButton : V7K_Button
    {
        public string Filepath { get; set; }
        public string Mode { get; set; }

        /// <summary>
        /// Setting the type here means a button built in code saves "Play Sequence" even if it was
        /// never loaded.
        /// </summary>
        public V7PlaySeqButton() : base()
        {
            BtnType = V7ButtonType.PlaySequence;
        }

        /// <summary>
        /// The base keys are read first, then this subclass's keys from the same section.
        /// </summary>
        public override void Load(string cell, IniReader reader)
        {
            base.Load(cell, reader);
            Filepath = reader.ReadString(cell, "PATH", "");
            Mode = reader.ReadString(cell, "MODE", "");
        }

        public override void Save(string cell, IniReader reader)
        {
            base.Save(cell, reader);
            reader.Write(cell, "PATH", Filepath);
            reader.Write(cell, "MODE", Mode);
        }

        public override bool Equals(object obj)
        {
            // A subclass instance is matched only against one of the same subclass or a further
            // subclass; base.Equals then checks the shared members.
            V7PlaySeqButton button = obj as V7PlaySeqButton;

            if (button == null)
            {
                return false;
            }

            if (!this.Filepath.Equals(button.Filepath))
            {
                return false;
            }

            if (!this.Mode.Equals(button.Mode))
            {
                return false;
            }

            // base.Equals compares BtnType too, so two buttons with equal paths but different
            // types still differ.
            return base.Equals(obj);
        }

        /// <summary>
        /// Starts from the base hash and folds in the two extra strings, matching the members
        /// compared in Equals.
        /// </summary>
        public override int GetHashCode()
        {
	        int hashcode = base.GetHashCode();
            hashcode = hashcode ^ this.Filepath.GetHashCode();
            hashcode = hashcode ^ this.Mode.GetHashCode();

            return hashcode;
        }
    }

    /// <summary>
    /// Window-control button: adds a MODE string and three integer keys for window number, row and
    /// column.
    /// </summary>
    public class V7WindowControlButton : V7K_Button
    {
        public string Mode { get; set; }
        public int WndNumber { get; set; }
        public int Row { get; set; }
        public int Column {get; set; }

        public V7WindowControlButton() : base()
        {
            BtnType = V7ButtonType.WindowControl;
        }

        /// <summary>
        /// MODE reads as an empty string when missing.
        /// </summary>
        public override void Load(string cell, IniReader reader)
        {
            base.Load(cell, reader);
            Mode = reader.ReadString(cell, "MODE", "");
            // Missing numeric keys load as 0.
            WndNumber = reader.ReadInteger(cell, "WINDOWNUMBER", 0);
            Row = reader.ReadInteger(cell, "ROW", 0);
            Column = reader.ReadInteger(cell, "COL", 0);
        }

        /// <summary>
        /// The integers go through the integer overload of Write, so they read back with
        /// ReadInteger in Load.
        /// </summary>
        public override void Save(string cell, IniReader reader)
        {
            base.Save(cell, reader);
            reader.Write(cell, "MODE", Mode);
            reader.Write(cell, "WINDOWNUMBER", WndNumber);
            reader.Write(cell, "ROW", Row);
            reader.Write(cell, "COL", Column);
        }

        /// <summary>
        /// The cheap integer comparisons come before the string comparison and the base check; any
        /// mismatch returns false at once.
        /// </summary>
        public override bool Equals(object obj)
        {
            V7WindowControlButton button = obj as V7WindowControlButton;

            if (button == null)
            {
                return false;
            }

            if (this.WndNumber != button.WndNumber)
            {
                return false;
            }

            if (this.Row != button.Row)
            {
                return false;
            }

            if (this.Column != button.Column)
            {
                return false;
            }

            if (!this.Mode.Equals(button.Mode))
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Folds the three integers and Mode into the base hash, matching the members Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            int hashcode = base.GetHashCode();
            hashcode = hashcode ^ this.WndNumber.GetHashCode();
            hashcode = hashcode ^ this.Row.GetHashCode();
            hashcode = hashcode ^ this.Column.GetHashCode();
            hashcode = hashcode ^ this.Mode.GetHashCode();

            return hashcode;
        }
    }

    /// <summary>
    /// Scripting button: adds only the PATH key, the same key name the play-sequence button uses.
    /// </summary>
    public class V7ScriptingButton : V7K_Button
    {
        public string Filepath { get; set; }

        public V7ScriptingButton() : base()
        {
            BtnType = V7ButtonType.Scripting;
        }

        public override void Load(string cell, IniReader reader)
        {
            base.Load(cell, reader);
            Filepath = reader.ReadString(cell, "PATH", "");
        }

        public override void Save(string cell, IniReader reader)
        {
            base.Save(cell, reader);
            reader.Write(cell, "PATH", Filepath);
        }

        public override bool Equals(object obj)
        {
            V7ScriptingButton button = obj as V7ScriptingButton;

            if (button == null)
            {
                return false;
            }

            if (!this.Filepath.Equals(button.Filepath))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            int hashcode = base.GetHashCode();
            hashcode = hashcode ^ this.Filepath.GetHashCode();

            return hashcode;
        }
    }

    /// <summary>
    /// One grid file: the CONFIGURATION settings plus one button per cell, in cell-number order.
    /// </summary>
    public class V7K_DCP
    {
        /// <summary>
        /// Holds whichever reader the last Load or Save created; each of those calls replaces it.
        /// </summary>
        private IniReader reader;
        public string Filename { get; set; }
        public string Service { get; set; }
        public string Sign { get; set; }
        public int GridRows { get; set; }
        public int GridColumns { get; set; }
        public int SignRows { get; set; }
        public int SignColumns { get; set; }
        public string PageType { get; set; }
        public string InterfaceName { get; set; }
        public int RequestPort { get; set; }
        public int UseQueueStatus { get; set; }
        public int SignColorTech { get; set; }
        public int SignPixelTech { get; set; }
        /// <summary>
        /// The list object is made once in the constructor and kept; Load clears and refills it,
        /// and index i maps to section CELL(i+1).
        /// </summary>
        public List<V7K_Button> Cells { get; private set; }

        public V7K_DCP()
        {
            Cells = new List<V7K_Button>();
        }

        /// <summary>
        /// Stores the name first because the parameterless Load opens the file named by Filename.
        /// </summary>
        public void Load(string Filename)
        {
            this.Filename = Filename;
            this.Load();
        }

        public void Load()
        {
            // A new reader is made on every Load, so a changed Filename takes effect here.
            reader = new IniReader(Filename);

            // Load the Configuration
            Service = reader.ReadString( "CONFIGURATION", "SERVICE" );
            Sign = reader.ReadString( "CONFIGURATION", "SIGN" );
            GridRows = reader.ReadInteger( "CONFIGURATION", "GRIDROWS", 0);
            GridColumns = reader.ReadInteger("CONFIGURATION", "GRIDCOLS", 0);
            PageType = reader.ReadString( "CONFIGURATION", "PAGETYPE" );
            InterfaceName = reader.ReadString( "CONFIGURATION", "INTERFACENAME" );
            RequestPort = reader.ReadInteger( "CONFIGURATION", "REQUESTPORT", 0);
            UseQueueStatus = reader.ReadInteger("CONFIGURATION", "USEQUEUEDSTATUS", 0);
            SignRows = reader.ReadInteger( "CONFIGURATION", "SIGNROWS", 0 );
            SignColumns = reader.ReadInteger( "CONFIGURATION", "SIGNCOLS", 0 );
            SignColorTech = reader.ReadInteger( "CONFIGURATION", "SIGNCOLOR", 0 );
            SignPixelTech = reader.ReadInteger( "CONFIGURATION", "SIGNPIXEL", 0 );
            
            // Load the Cells
            Cells.Clear();
            // This one scratch button is reused for every cell only to read its TYPE. It is never
            // added to Cells, so each section is read twice.
            V7K_Button temp = new V7K_Button();
            // Cell sections are numbered from 1 and up to GridRows times GridColumns. Example: 3
            // rows by 4 columns reads CELL1 to CELL12.
            int count = GridRows * GridColumns;
            // If either grid dimension is 0 the count is 0, so no cells are read and Cells stays
            // empty.
            for (int i = 0; i < count; i++)
            {
                // Example: i = 0 gives section CELL1.
                string cell = string.Format( "CELL{0}", i + 1 );

                temp.Load( cell, reader);

                // depending on the type, load the correct object
                if (temp.BtnType == V7ButtonType.PlaySequence)
                {
                    V7PlaySeqButton psb = new V7PlaySeqButton();
                    psb.Load(cell, reader);
                    Cells.Add(psb);
                }
                else if (temp.BtnType == V7ButtonType.WindowControl)
                {
                    V7WindowControlButton psb = new V7WindowControlButton();
                    psb.Load(cell, reader);
                    Cells.Add(psb);
                }
                else if (temp.BtnType == V7ButtonType.Scripting)
                {
                    V7ScriptingButton psb = new V7ScriptingButton();
                    psb.Load(cell, reader);
                    Cells.Add(psb);
                }
                else
                {
                    V7K_Button button = new V7K_Button();
                    button.Load(cell, reader);
                    Cells.Add(button);
                }
            }
        }

        /// <summary>
        /// Writes to the file named by Filename. The cells written follow Cells.Count, not GridRows
        /// times GridColumns. If the list holds fewer cells than the grid, any higher-numbered CELL
        /// sections already in the file are not touched by this method.
        /// </summary>
        public void Save()
        {
            // A fresh reader picks up any change to Filename since the last Load.
            reader = new IniReader(Filename);

            reader.Write( "CONFIGURATION", "SERVICE", this.Service );
            reader.Write( "CONFIGURATION", "SIGN", this.Sign );
            reader.Write( "CONFIGURATION", "GRIDROWS", this.GridRows );
            reader.Write( "CONFIGURATION", "GRIDCOLS", this.GridColumns );
            reader.Write( "CONFIGURATION", "PAGETYPE", this.PageType );
            reader.Write( "CONFIGURATION", "INTERFACENAME", this.InterfaceName );
            reader.Write( "CONFIGURATION", "REQUESTPORT", this.RequestPort );
            reader.Write( "CONFIGURATION", "USEQUEUEDSTATUS", this.UseQueueStatus );
            reader.Write( "CONFIGURATION", "SIGNROWS", this.SignRows );
            reader.Write( "CONFIGURATION", "SIGNCOLS", this.SignColumns );
            reader.Write( "CONFIGURATION", "SIGNCOLOR", this.SignColorTech );
            reader.Write( "CONFIGURATION", "SIGNPIXEL", this.SignPixelTech );

            // save the cells
            for ( int i = 0; i < this.Cells.Count; i++ )
            {
                // Same numbering as Load, so the button at index i is saved to CELL(i+1) and reads
                // back into the same position.
                string cell = string.Format( "CELL{0}", i + 1 );
                this.Cells[i].Save( cell, reader );
            }
        }
    }   
}
