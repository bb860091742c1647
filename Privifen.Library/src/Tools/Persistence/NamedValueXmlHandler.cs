using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace Privifen.Library.Tools.Persistence
{
	/// <summary>
	/// NamedValueXmlHandler abstract class
	/// </summary>
	public abstract class NamedValueXmlHandler
	{
		
		/// <summary>
		/// The value name of the privifen configuration entries.
		/// </summary>
		protected const string dakConfigCommon = @"Privifen\Common";

		/// <summary>
		/// Gets the fully qualified path containing all of the name-value pair settings.
		/// </summary>
		public abstract string PersistPath
		{
			get;
		}

		/// <summary>
		/// Gets the Xml Root Element Name for the setting persistence XML file.
		/// </summary>
		public abstract string RootElementName
		{
			get;
		}

		/// <summary>
		/// Gets the Xml Configuration Element Name for the setting persistence XML file.
		/// </summary>
		public abstract string ConfigElementName
		{
			get;
		}

		/// <summary>
		/// NameValueCollection instance for storing the in memory name and value pairs.
		/// </summary>
		private NameValueCollection items = new NameValueCollection();

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedValueXmlHandler"/> class.
		/// </summary>
		public NamedValueXmlHandler()
		{
		}

		/// <summary>
		/// Gets the name-value Collection of all of the items in the configuration instance.
		/// </summary>
		public NameValueCollection Items
		{
			get
			{
				return this.items;
			}
		}

		#region Xml Configuration Settings

		/// <summary>
		/// Gets the Xml version to use for the configuration.  (Default = 1.0)
		/// </summary>
		public virtual string XmlVersion
		{
			get
			{
				return "1.0";
			}
		}

		/// <summary>
		/// Gets the Xml encoding to use for the configuration.  (Default = UTF-16)
		/// </summary>
		public virtual string XmlEncoding
		{
			get
			{
				return "UTF-16";
			}
		}

		/// <summary>
		/// Gets the Xml StandAlone setting to use for the configuration.  (Default = null)
		/// </summary>
		public virtual string XmlStandAlone
		{
			get
			{
				return null;
			}
		}

		#endregion	// Xml Configuration Settings

		#region Overridable Methods

		/// <summary>
		/// Called for Setting the default values of the configuration instance.
		/// </summary>
		protected virtual void SetDefaults()
		{
		}

		/// <summary>
		/// Called for Saving the registry backup of the configuration instance.
		/// </summary>
		protected virtual void SaveRegistryBackup()
		{
		}

		#endregion	// Overridable Methods

		#region Serialization Methods

		/// <summary>
		/// Appends an new element to the parent node if it does not already exist.
		/// </summary>
		/// <param name="parentNode">The parent node to append the new element.</param>
		/// <param name="name">The name of the child element to append.</param>
		/// <returns>The newly appeded element or the existing one.</returns>
		private XmlElement AppendXmlElement(XmlNode parentNode, string name)
		{
			// SelectSingleNode reads the name as an XPath expression, so every item key must be a
			// valid XML element name. A key with spaces or a leading digit throws here.
			XmlElement element = parentNode.SelectSingleNode(name) as XmlElement;

			if (element == null)
			{
				XmlDocument xmlDoc = parentNode.OwnerDocument;

				// An XmlDocument has no OwnerDocument, so when the parent is the document itself
				// it acts as its own element factory.
				if (xmlDoc == null)
				{
					xmlDoc = parentNode as XmlDocument;

					if (xmlDoc == null)
					{
						return null;
					}
				}

				element = xmlDoc.CreateElement(name);
				parentNode.AppendChild(element);
			}

			return element;
		}

		/// <summary>
		/// Append an Xml Declaration node before the root document element.
		/// </summary>
		/// <param name="xmlDoc">The Xml document to append the declaration to.</param>
		/// <returns>The Xml Declartion node.</returns>
		private XmlDeclaration AppendXmlDeclaration(XmlDocument xmlDoc)
		{
			// The declaration is placed before the root element, so nothing is added until a root
			// exists.
			if (xmlDoc.DocumentElement == null)
			{
				return null;
			}

			// An existing declaration is kept unchanged, so XmlVersion, XmlEncoding and
			// XmlStandAlone only take effect in a newly created file.
			foreach (XmlNode childNode in xmlDoc.ChildNodes)
			{
				XmlDeclaration childDeclaration = childNode as XmlDeclaration;

				if (childDeclaration != null)
				{
					return childDeclaration;
				}
			}

			XmlDeclaration newDecl = xmlDoc.CreateXmlDeclaration(XmlVersion, XmlEncoding, XmlStandAlone);
			xmlDoc.InsertBefore(newDecl, xmlDoc.DocumentElement);

			return newDecl;
		}

		/// <summary>
		/// Loads the name value pairs from an Xml file.
		/// </summary>
		private void LoadXml()
		{
			if (!File.Exists(this.PersistPath))
				return;

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities named in the file.
			xmlDoc.XmlResolver = null;

			try
			{
				xmlDoc.Load(this.PersistPath);
			}
			catch
			{
				// An unreadable or malformed file is treated like a missing one. Items keeps its
				// current values and Load carries on with the defaults.
				return;
			}

			if (xmlDoc.DocumentElement == null)
				return;

			XmlElement configRoot = xmlDoc.DocumentElement.SelectSingleNode(this.ConfigElementName) as XmlElement;

			if (configRoot == null)
				return;

			foreach (XmlNode childNode in configRoot.ChildNodes)
			{
				XmlElement childElement = childNode as XmlElement;
				if (childElement != null && childElement.InnerText != null)
				{
					// If an element name repeats, the later element's text replaces the earlier
					// one.
					this.Items[childElement.Name] = childElement.InnerText;
				}
			}
		}

		/// <summary>
		/// Saves the name value pairs to the Xml file.
		/// </summary>
		private void SaveXml()
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;

			// The existing file is loaded first so that elements outside Items and other sections
			// under the root survive the save. If the load fails, the file is rewritten from an
			// empty document holding only Items.
			try
			{
				// Try to load the existing document

				if (File.Exists(this.PersistPath))
				{
					xmlDoc.Load(this.PersistPath);
				}
			}
			catch
			{
			}

			// Add the root element
			XmlElement rootElement = AppendXmlElement(xmlDoc, this.RootElementName);
			// If the file's root element has a name other than RootElementName, AppendChild throws
			// because a document allows only one root.
			XmlElement configRoot = AppendXmlElement(rootElement, this.ConfigElementName);
			AppendXmlDeclaration(xmlDoc);

			// Add the element for each item setting
			foreach (string key in this.Items.Keys)
			{
				// Existing elements are reused, so each key is written once. Keys no longer in
				// Items stay in the file.
				XmlElement childElement = AppendXmlElement(configRoot, key);
				childElement.InnerText = this.Items[key];
			}

			// Save the document
			xmlDoc.Save(this.PersistPath);
		}

		#endregion

		
		/// <summary>
		/// Loads the name-value pairs in the persistence into the NameValueCollection.
		/// </summary>
		public void Load()
		{
			// Load the name value pairs from an Xml file
			LoadXml();

			// Setup any backwards compatibility with previous versions
			// that need to be checked.
			SetDefaults();

			// Immediatley save any default values that were set
			Save();
		}

		/// <summary>
		/// Save all of the name-value pairs to their respective locations.
		/// </summary>
		public void Save()
		{
			// Missing values are filled before anything is written, so the registry and the file
			// get the same values. The registry is written first, so if the registry write throws,
			// the XML file is not saved.
			SetDefaults();

			SaveRegistryBackup();

			SaveXml();
		}
	}
}
