/*
 * Converts objects of type T to and from JSON text with DataContractJsonSerializer. The encoding
 * in both directions is UTF-8. A null object becomes an empty string, and a null or empty string
 * becomes default(T), so those two cases round-trip.
 */
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Xml.Schema;

namespace OcularisSharedTools
{
    public class Serialization<T>
    {
        public static string CreateJsonStringFromObject(T obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            string retVal = string.Empty;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, obj);
                // WriteObject leaves the stream position at the end. Without rewinding, ReadToEnd
                // would return an empty string.
                memoryStream.Position = 0;
                StreamReader memoryStreamReader = new StreamReader(memoryStream, Encoding.UTF8);
                retVal = memoryStreamReader.ReadToEnd();
            }

            return retVal;
        }

        public static T CreateObjectFromJsonString(string jsonString)
        {
            if (string.IsNullOrEmpty(jsonString))
            {
                // For a reference type this is null. For a value type it is the zero value.
                return default(T);
            }

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                return (T)serializer.ReadObject(memoryStream);
            }
        }
    }
}
