/*
 * Converts objects to and from XML strings with DataContractSerializer.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace DALRETRO.Domain.UserField
{
	public static class SerializationExtensions
	{
		public static string Serialize<T>(this T obj) where T : class
		{
			// A null object serializes to null, and a null or empty string deserializes to null.
			if (obj == null) { return null; }
			// Serialization uses the runtime type, while deserialization uses T, so a round trip
			// needs T to match that type.
			var serializer = new DataContractSerializer(obj.GetType());
			using (var sw = new StringWriter())
			{
				using (var writer = new XmlTextWriter(sw))
				{
					serializer.WriteObject(writer, obj);
					return sw.ToString();
				}
			}
		}

		public static T Deserialize<T>(this string serialized) where T : class
		{
			if (string.IsNullOrEmpty(serialized)) { return null; }
			var serializer = new DataContractSerializer(typeof (T));
			using (var sr = new StringReader(serialized))
			{
				using (var reader = new XmlTextReader(sr))
				{
					// Input that contains a DTD is rejected, and no external resources are
					// resolved.
					reader.DtdProcessing = DtdProcessing.Prohibit;
					reader.XmlResolver = null;
					return (T) serializer.ReadObject(reader);
				}
			}
		}
	}
}
