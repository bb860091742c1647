using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace Privifen.Library.Communications.Web
{
	/// <summary>Base class for information passed through arguments in a web method.  Provides set of methods to
	///          create xml buffers that can be used in web methods</summary>
	public class WebMethodInfoBase
	{
		/// <summary>Convert the information in this object in a XML buffer (ignoring the values in all inherited classes)</summary>
		/// <returns>XML buffer of the information</returns>
		public byte[] ToXml()
		{
			// Serializes with the runtime type, so members declared in a derived class are written
			// too.
			return WebMethodInfoBase.ToXml(this);
		}

		/// <summary>Converts an object into an xml buffer</summary>
		/// <param name="webMethodInfo">Object to convert to xml</param>
		/// <returns>XML buffer</returns>
		public static byte[] ToXml(Object webMethodInfo)
		{
			// A null argument throws at GetType. ToArray returns only the written bytes, not the
			// stream's spare capacity.
			XmlSerializer serializer = Privifen.Library.Xml.XmlSerializerCache.GetXmlSerializer(webMethodInfo.GetType());
		
			MemoryStream stream = new MemoryStream();
			serializer.Serialize(stream, webMethodInfo);
			return stream.ToArray();
		}
		
		/// <summary>Create a new object from xml</summary>
		/// <param name="xml">XML data returned by a WebMethodInfoBase object</param>
		/// <returns>A WebMethodInfoBase object</returns>
		public static object CreateFromXml(Stream xml, System.Type serializedType)
		{
			XmlSerializer serializer = Privifen.Library.Xml.XmlSerializerCache.GetXmlSerializer(serializedType);
			// Reads from the stream's current position. The type must match the one used to write
			// the XML.
			return serializer.Deserialize(xml);
		}

		/// <summary>Create a new object from xml</summary>
		/// <param name="xml">XML data returned by a WebMethodInfoBase object</param>
		/// <returns>A WebMethodInfoBase object</returns>
		public static object CreateFromXml(byte[] xml, System.Type serializedType)
		{
			return WebMethodInfoBase.CreateFromXml(new MemoryStream(xml), serializedType);
		}

		/// <summary>Creates a data set from an xml byte array containing xml data for a DataSet object</summary>
		/// <param name="xml">XML data</param>
		/// <returns>DataSet object</returns>
		public static DataSet CreateDataSetFromXml(byte[] xml)
		{
			DataSet res = new DataSet();		
			// With no schema in the XML, column types are inferred, and inferred columns are
			// strings.
			res.ReadXml(new MemoryStream(xml));
			return res;
		}

		/// <summary>Converts the data in a specific data set to an XML byte array</summary>
		/// <param name="dataSet">The data set to serialize</param>
		/// <returns>A byte array represeting the XML of the serialzed class</returns>
		public static byte[] DataSetToByteArray(DataSet dataSet)
		{						
			MemoryStream stream = new MemoryStream();
			// The schema is left out, so reading the bytes back through CreateDataSetFromXml gives
			// string columns: an Int32 column comes back as String.
			dataSet.WriteXml(stream, System.Data.XmlWriteMode.IgnoreSchema);
			return stream.ToArray();
		}			
	}
}
