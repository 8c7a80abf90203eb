/*
 * Turns UTF-8 JSON text into a data-contract object of the requested type. Every call shares one
 * settings instance, built once in the static constructor.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace SolneDor.LenelOnGuard.Connector
{
    public class OnGuardJsonConverter
    {
        static DataContractJsonSerializerSettings _serializerSettings;

        static OnGuardJsonConverter()
        {
            // Dates are read with a seconds-resolution pattern plus offset. Dictionaries are read
            // as plain JSON objects rather than key/value arrays.
            _serializerSettings = new DataContractJsonSerializerSettings()
            {
                DateTimeFormat = new DateTimeFormat("yyyy-MM-dd'T'HH:mm:ssK"),
                UseSimpleDictionaryFormat = true,
            };
        }

        public static T ReadToObject<T>(string json) where T : class
        {
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(T), _serializerSettings);

            var ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            // Malformed JSON makes ReadObject throw.
            var returnObject = deserializer.ReadObject(ms) as T;

            return returnObject;
        }
    }
}
