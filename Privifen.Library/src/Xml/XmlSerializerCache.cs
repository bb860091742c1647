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
			// Serializers are keyed by all they are built from: here the type and the namespace.
			string key = objType.AssemblyQualifiedName + " xmlns=" + defaultNamespace;
			lock (xmlSerializers)
			{
				XmlSerializer serializer = (XmlSerializer)xmlSerializers[key];
				if (serializer != null)
				{
					return serializer;
				}
					
				serializer = new XmlSerializer(objType, defaultNamespace);
				xmlSerializers[key] = serializer;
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
			// serializer per type and extra types.
			string key = objType.AssemblyQualifiedName;
			foreach (Type extraType in extraSerializedTypes ?? new Type[0])
			{
				key += " +" + extraType.AssemblyQualifiedName;
			}
			lock (xmlSerializers)
			{
				XmlSerializer serializer = (XmlSerializer)xmlSerializers[key];
				if (serializer != null)
				{
					return serializer;
				}
					
				serializer = new XmlSerializer(objType, extraSerializedTypes);
				xmlSerializers[key] = serializer;
				return serializer;
			}
		}

		// Is a static hashtable of serializers.
		private static Hashtable xmlSerializers = new Hashtable();
	}
} 
