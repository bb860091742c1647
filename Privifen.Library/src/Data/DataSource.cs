/*
 * Describes a named data source, made up of provider, connection string, DID name and a list of
 * data file downloads. It is persisted as XML in a .dsrc file under a fixed folder tree in the
 * common application data folder. Save and Load go through GetPersistPath, and
 * GetSystemDataSources loads every file there. The DataInterfaceDefinition is loaded on demand
 * from DidName. Equality, hashing and cloning all go through the serialized settings, not object
 * identity.
 */
using System;
using System.Security.Permissions;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Text;
using Privifen.Library.Data.Did;
using Privifen.Library.Xml;

namespace Privifen.Library.Data
{
	public class DataSource : System.IDisposable, System.ICloneable
	{			
		/// <summary>
		/// defines the file extension for the persisted object data
		/// </summary>
		public const string FileExtension = "dsrc";
		public const string SpecialFolderId = "<DataSources>";

		const string companyFolderName = "Privifen";
		const string ddsFolderName = "DDS";
		const string dataSourceFolderName = "DataSources";

		/// <summary>
		/// Name has only a getter, so XmlSerializer does not write it; Load sets it from the file
		/// name.
		/// </summary>
		private string name;
		private bool disposed;

		private string provider;
		private string connectionString;
		private string didName;
		private DataInterfaceDefinition did;
		/// <summary>
		/// Starts as an empty collection. The setter can still store null, so Copy and ToString
		/// check for it.
		/// </summary>
		private StringCollection dataFileDownloads = new StringCollection();

		/// <summary>
		/// You should only construct datasources using the DataFactory. 
		/// Direct construction is only present for XML serialization.
		/// </summary>
		public DataSource()
		{
		}

		/// <summary>
		/// Gets the logical name of the  datasource
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		#region Save/Load/Enumerate

		public static string SystemDataSourcesPath
		{
			// Every read creates any missing folders in the three-level path, so the returned
			// directory always exists.
			get
			{
				string cad=Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

				string compPath=Path.Combine(cad,companyFolderName);
				if(!Directory.Exists(compPath))
					Directory.CreateDirectory(compPath);

				string ddsPath=Path.Combine(compPath,ddsFolderName);
				if(!Directory.Exists(ddsPath))
					Directory.CreateDirectory(ddsPath);

				string dataSourcePath=Path.Combine(ddsPath,dataSourceFolderName);
				if(!Directory.Exists(dataSourcePath))
					Directory.CreateDirectory(dataSourcePath);

				return dataSourcePath;
			}
		}

		public static DataSource[] GetSystemDataSources()
		{
			string searchPattern=string.Format("*.{0}",FileExtension);

			// Each file is matched by the *.dsrc pattern; files that fail to load give null and
			// are skipped.
			string[] files=Directory.GetFiles(SystemDataSourcesPath, searchPattern);

			ArrayList list = new ArrayList();
			foreach(string file in files)
			{
				DataSource ds=DataSource.Load(file);
				if(ds!=null)
					list.Add(ds);
			}

			return (DataSource[])list.ToArray(typeof(DataSource));
		}

		/// <summary>
		/// The name is reduced by GetPersistPath, and FileMode.Create overwrites an existing file.
		/// This object's Name is left unchanged.
		/// </summary>
		public void Save(string name)
		{
			string path=GetPersistPath(name);
			
			FileStream stream=null;

			try
			{
				stream=File.Open(path,FileMode.Create);
				Serializer.Serialize(stream,this);
			}
			finally
			{
				if(stream!=null)
					stream.Close();
			}
		}

		public static DataSource Load(string name)
		{
			string path=GetPersistPath(name);
			if(!File.Exists(path))
				return null;
			
			FileStream stream=null;
			try
			{
				stream=File.Open(path, FileMode.Open, FileAccess.Read);
				DataSource ds=(DataSource)Serializer.Deserialize(stream);
				// For example, a path ending in Sales.dsrc gives the name Sales.
				ds.name=Path.GetFileNameWithoutExtension(name);
				return ds;
			}
			catch(Exception ex)
			{
				// Any read or XML error is written to the trace output, and null is returned
				// instead of throwing.
				System.Diagnostics.Trace.WriteLine(ex.ToString());
				return null;
			}
			finally
			{
				if(stream!=null)
					stream.Close();
			}
		}

		#endregion

		#region Utilities
		
		/// <summary>
		/// Any directory and extension in name are dropped and rebuilt under SystemDataSourcesPath.
		/// Both "Sales" and a full path to Sales.dsrc map to the same file, but "a.b" becomes
		/// a.dsrc.
		/// </summary>
		public static string GetPersistPath(string name)
		{
			name=Path.GetFileNameWithoutExtension(name);

			string filename= string.Format("{0}.{1}",name,FileExtension);

			return Path.Combine(SystemDataSourcesPath,filename);
		}
		#endregion

		#region IDisposable Members
		~DataSource ()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Releases only the DID reference; nothing unmanaged is held.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!disposed) //  not already shuttin down
			{
				if(disposing)
				{
					/* Free all allocated managed resources by this object. */
					if(did!=null)
						did=null;
				}
			}
			disposed=true;
		}

		#endregion

		#region Object Properties
		/// <summary>
		/// The serializer comes from XmlSerializerCache rather than being built on each call.
		/// </summary>
		private static XmlSerializer Serializer
		{
			get
			{
				return XmlSerializerCache.GetXmlSerializer(typeof(DataSource));
			}
		}

		public string Provider
		{
			get { return provider; }
			set { provider=value; }
		}
	
		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value; }
		}
		public string DidName
		{
			get { return didName; }
			set { didName = value; }
		}

		/// <summary>
		/// Loaded on first read. If the DID file does not exist, this stays null and every later
		/// read tries again. An empty DidName throws InvalidOperationException.
		/// </summary>
		public DataInterfaceDefinition Did
		{
			get
			{
				if(did==null)
					LoadDid();
				return did;
			}
		}

		/// <summary>
		/// Serialized as a list whose items are File elements.
		/// </summary>
		[XmlArrayItem(ElementName="File")]
		public StringCollection DataFileDownloads
		{
			get {return this.dataFileDownloads;}
			set {dataFileDownloads=value;}
		}
		
		#endregion

		#region Custom get logic
		public void LoadDid()
		{
			// Cleared first, so a missing file or a failed load leaves no stale definition behind.
			this.did=null;

			if(didName==null || didName.Length<1)
				throw new InvalidOperationException("Must set Did name before loading");
			
			string didPath=DataInterfaceDefinition.GetDidPath(didName);

			if(!File.Exists(didPath))
				return;
			
			DataInterfaceDefinition did=new DataInterfaceDefinition();
			did.Load(didPath);

			this.did=did;
		}

		#endregion
		
		#region Copy support

		/// <summary>
		/// Name is not copied. The file list is copied item by item, so the two objects never share
		/// one collection.
		/// </summary>
		public void Copy(DataSource source)
		{
			this.Provider=source.Provider;
			this.ConnectionString=source.ConnectionString;
			this.DidName=source.DidName;
			
			dataFileDownloads.Clear();
			if(source.dataFileDownloads!=null)
				foreach(string df in source.dataFileDownloads)
					dataFileDownloads.Add(df);
		}

		public DataSource Clone()
		{
			// The clone has the same settings and a null Name.
			DataSource clone=new DataSource();
			clone.Copy(this);
			return clone;
		}

		object ICloneable.Clone() {return this.Clone();}

		#endregion
		
		#region Compare support

		public static bool operator==(DataSource sourceA, DataSource sourceB)
		{
			// object.Equals returns true when both are null and false when only one is, and
			// otherwise calls the Equals override.
			return object.Equals(sourceA,sourceB);
		}
		public static bool operator!=(DataSource sourceA, DataSource sourceB)
		{
			return !object.Equals(sourceA,sourceB);
		}
		public override bool Equals(object compare)
		{
			if(compare==null)
				return false;
			// Equality compares ToString results case-sensitively. Name is not part of ToString,
			// so sources with the same settings but different names are equal.
			if(string.Compare(this.ToString(),compare.ToString(),false,CultureInfo.InvariantCulture)==0)
				return true;
			return false;
		}
		public override int GetHashCode()
		{
			//unique hash code for same property values
			return ToString().ToLower(CultureInfo.InvariantCulture).GetHashCode();
		}
		public override string ToString()
		{

			// Fields are joined with ", ". For example, provider P, connection C, DID D and one
			// file f give "P, C, D, f", and a null value adds nothing.
			StringBuilder sb=new StringBuilder(Provider);
			sb.Append(", ");
			sb.Append(ConnectionString);
			sb.Append(", ");
			sb.Append(DidName);

			if(dataFileDownloads!=null)
				foreach(string s in dataFileDownloads)
				{
					sb.Append(", ");
					sb.Append(s);
				}

			return sb.ToString();
		}

		#endregion
	}
}
