using System;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace Privifen.Library.Tools.Persistence
{
	/// <summary>
	/// Summary description for MachineConfiguration.
	/// </summary>
	public class MachineConfiguration : NamedValueXmlHandler
	{
		/// <summary>
		/// The value name for the Machine ID setting.
		/// </summary>
		public const string MachineIdValueName = "MachineId";

		/// <summary>
		/// The value name for the machine name setting.
		/// </summary>
		public const string NameValueName = "MachineName";

		/// <summary>
		/// The machine configuration file name. (MachineConfig.xml)
		/// </summary>
		private const string machineConfigFile = @"MachineConfig.xml";

		/// <summary>
		/// The registry sub key string for Privifen Machine Properties.
		/// </summary>
		private const string propertiesSubKey = @"Software\Privifen\Common\MachineProperties";

		/// <summary>
		/// The full path for the configuraiton XML file.
		/// </summary>
		private string persistPath;

		/// <summary>
		/// Initializes a new instance of the <see cref="MachineConfiguration"/> class.
		/// </summary>
		public MachineConfiguration()
		{
		}

		/// <summary>
		/// Gets the Machine ID
		/// </summary>
		public Guid MachineId
		{
			get
			{
				// A missing or empty value reads as Guid.Empty. Any other text that is not a GUID
				// makes this getter throw FormatException.
				string machineIdStr = this.Items[MachineIdValueName];
				if (machineIdStr == null || machineIdStr.Length < 1)
				{
					return Guid.Empty;
				}

				return new Guid(machineIdStr);
			}
			set
			{
				// The value is stored in the hyphenated 8-4-4-4-12 hex form that the getter parses
				// back.
				Items[MachineIdValueName] = value.ToString();
			}
		}

		/// <summary>
		/// Gets the name of the Machine
		/// </summary>
		public string Name
		{
			get
			{
				// This getter never returns null; a missing value reads as an empty string.
				string name = this.Items[NameValueName];

				if (name == null)
				{
					name = string.Empty;
				}

				return name;
			}
			set
			{
				// Assigning null throws, because ToString is called on the value.
				this.Items[NameValueName] = value.ToString();
			}
		}

		/// <summary>
		/// Overriden.  Gets the path and filename for the XML configuration file.
		/// </summary>
		public override string PersistPath
		{
			get
			{
				// The path is computed once per instance, and the directory is created on first
				// access.
				if (this.persistPath != null)
				{
					return this.persistPath;
				}

				// Ensure that the directory for the machine configuration exists

				string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				// For example, this gives CommonApplicationData\Privifen\Common\MachineConfig.xml.
				// The sub-folder is written with Windows separators; other systems take their own.
				string dakCommonDir = Path.Combine(appDataDir, dakConfigCommon.Replace('\\', Path.DirectorySeparatorChar));

                // Directory creation is serialized across instances in this process.
                lock (typeof(MachineConfiguration))
                {
				    if (!Directory.Exists(dakCommonDir))
				    {
					    Directory.CreateDirectory(dakCommonDir);
				    }
                }

                this.persistPath = Path.Combine(dakCommonDir, machineConfigFile);
				return this.persistPath;
			}
		}
		
		/// <summary>
		/// Overriden.  Returns the Xml root element string.
		/// </summary>
		public override string RootElementName
		{
			get
			{
				return "Configuration";
			}
		}

		/// <summary>
		/// Overriden.  Returns the Xml Machine configuration element name string.
		/// </summary>
		public override string ConfigElementName
		{
			get
			{
				return "Machine";
			}
		}

        #region Protected Overriden Methods

        /// <summary>
        /// Setups up defaults for previous versions of the software.
        /// </summary>
        protected override void SetDefaults()
        {
            // Open the old registry location for the Machine Properties.
            // We attempt to migrate these values to the XML file location.

            using (RegistryKey propertiesKey = Registry.LocalMachine.OpenSubKey(propertiesSubKey))
            {
                // Only a missing key is filled; an empty string read from the file counts as
                // present. The source order is the file, then the registry, then a newly generated
                // value.
                if (this.Items[MachineIdValueName] == null)
                {
                    // Try to get the value from the backup registry location
                    if (propertiesKey != null)
                    {
                        string value = propertiesKey.GetValue(MachineIdValueName) as string;

                        if (value != null && value.Length > 0)
                        {
                            // A registry value that is not GUID text throws FormatException here
                            // and stops Load and Save.
                            this.MachineId = new Guid(value);
                        }
                    }

                    // Try to assign a new value
                    if (this.Items[MachineIdValueName] == null)
                    {
                        // A GUID generated here is only kept because Load saves right after
                        // SetDefaults.
                        this.Items[MachineIdValueName] = Guid.NewGuid().ToString();
                    }
                }

                if (this.Items[NameValueName] == null)
                {
                    // Try to get the value from the backup registry location
                    if (propertiesKey != null)
                    {
                        string value = propertiesKey.GetValue(NameValueName) as string;

                        if (value != null && value.Length > 0)
                        {
                            this.Name = value;
                        }
                    }

                    // Try to assign a new value
                    if (this.Items[NameValueName] == null)
                    {
                        this.Items[NameValueName] = Dns.GetHostName();
                    }
                }
            }
        }

        /// <summary>
        /// Overriden.  Saves a back of the configuration values to the Window registry in
        /// the case that the user is running Legacy software.
        /// </summary>
        protected override void SaveRegistryBackup()
        {
            if (this.MachineId != Guid.Empty)
            {
                // CreateSubKey under HKEY_LOCAL_MACHINE needs write rights there. Without them it
                // throws, and the XML file is not saved either.
                using (RegistryKey propertiesKey = Registry.LocalMachine.CreateSubKey(propertiesSubKey))
                {
                    if (propertiesKey == null)
                    {
                        return;
                    }

                    // Update the privifen Registry entries for backwards compatablity to version 2.7

                    propertiesKey.SetValue(MachineIdValueName, this.MachineId);
                    // RegistryKey.SetValue stores the Guid above as a string through ToString,
                    // which is why SetDefaults reads it back with "as string".
                    propertiesKey.SetValue(NameValueName, this.Name);
                }
            }
        }

        #endregion
	}
}
