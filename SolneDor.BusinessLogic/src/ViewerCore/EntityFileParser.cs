/*
 * Deserializes XML bytes into an instance of T with XmlSerializer, returning it as object, or null
 * if anything fails. One variant parses straight from a memory stream. The other first decodes the
 * bytes to a string with StreamReader, which detects a byte-order mark and otherwise assumes
 * UTF-8, and then parses that text.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public class EntityFileParser<T>
    {
        /// <summary>
        /// The logger is created for T, not for the parser, so log entries carry the entity type's
        /// name.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(T));

        /// <summary>
        /// Any failure is logged at Info level with only the exception message, and the method
        /// returns null.
        /// </summary>
        public object GetParsedEntityWithMemoryStream(byte[] rawData)
        {
            object entity;

            try
            {
                using (var ms = new MemoryStream(rawData))
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    var serializer = new XmlSerializer(typeof(T));
                    entity = serializer.Deserialize(ms);
                }
            }
            catch (Exception e)
            {
                Log.Info(nameof(GetParsedEntityWithMemoryStream), "Could not parse Video Source Entity file - " + e.Message);
                return null;
            }
            return entity;
        }

        /// <summary>
        /// Decoding to text first lets StreamReader handle the encoding. Any failure is logged at
        /// Error level with the full exception, and the method returns null.
        /// </summary>
        public object GetParsedEntityWithStreamReader(byte[] rawData)
        {
            object entity;

            try
            {
                string strRawData;

                using (var ms = new MemoryStream(rawData))
                {
                    using (var sr = new StreamReader(ms))
                    {
                        strRawData = sr.ReadToEnd();
                    }
                }

                using (var sr = new StringReader(strRawData))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    entity = serializer.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                Log.Error(nameof(GetParsedEntityWithStreamReader), "Exception: " + e);
                return null;
            }
            return entity;
        }
    }
}
