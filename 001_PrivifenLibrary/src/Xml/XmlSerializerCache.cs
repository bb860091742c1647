using System;
using System.Collections;
using System.Xml.Serialization;

namespace Privifen.Library.Xml
{
	/// <summary>
	/// Represents a cache for XmlSerializers.
	/// </summary>
	public class XmlSerializerCache
	{
		private XmlSerializerCache() {}
		
		/// <summary>
		/// Gets an XmlSerializers from the current XmlSerializer cache.
		/// </summary>
		/// <returns>An instance of an XmlSerializer.</returns>
		public static XmlSerializer GetXmlSerializer(Type objType)
		{
			return GetXmlSerializer(objType, new Type[]{});
		}
		
		/// <summary>
		/// Gets an XmlSerializers from the current XmlSerializer cache.
		/// </summary>
		/// <returns>An instance of an XmlSerializer.</returns>
		public static XmlSerializer GetXmlSerializer(Type objType, string defaultNamespace)
		{
			// Serializers are keyed by type name only, so a later call with a different namespace
			// or different extra types gets the serializer built first.
			lock (xmlSerializers)
			{
				XmlSerializer serializer = (XmlSerializer)xmlSerializers[objType.FullName];
				if (serializer != null)
				{
					return serializer;
				}
					
				serializer = new XmlSerializer(objType, defaultNamespace);
				xmlSerializers[objType.FullName] = serializer;
				return serializer;
			}
		}

		/// <summary>
		/// Gets an XmlSerializers from the current XmlSerializer cache.
		/// </summary>
		/// <returns>An instance of an XmlSerializer.</returns>
		public static XmlSerializer GetXmlSerializer(Type objType, Type[] extraSerializedTypes)
		{
			// The lock on the shared table makes concurrent first calls build and store only one
			// serializer per type.
			lock (xmlSerializers)
			{
				XmlSerializer serializer = (XmlSerializer)xmlSerializers[objType.FullName];
				if (serializer != null)
				{
					return serializer;
				}
					
				serializer = new XmlSerializer(objType, extraSerializedTypes);
				xmlSerializers[objType.FullName] = serializer;
				return serializer;
			}
		}

		// Is a static hashtable of serializers.
		private static Hashtable xmlSerializers = new Hashtable();
	}
} 
