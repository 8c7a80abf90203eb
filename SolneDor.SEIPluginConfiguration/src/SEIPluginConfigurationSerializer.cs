/*
 * Saves and loads an SEIPluginConfig as XML guarded by a salted MD5 checksum. Writing serializes
 * the object to memory, puts a do-not-edit comment block in front, hashes that combined text, and
 * writes the hash as a comment on the first line followed by the text. Reading splits off the
 * first line and recomputes the hash over the rest, and deserializes only if the two match.
 * Failures on either path surface as SeiPluginConfigurationException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace SolneDor.SEIPluginConfiguration
{
    public class SEIPluginConfigurationSerializer
    {
        private const int CONFIGURATION_VERSION = 1;

        /// <summary>
        /// BitConverter.ToString turns MD5's 16 bytes into 32 hex digits joined by 15 hyphens, such
        /// as "9E-10-...", which is 47 characters.
        /// </summary>
        private const int MD5_LENGTH = 47;
        private const string CHECKSUM_PREFIX = "<!--[";
        private const string CHECKSUM_SUFFIX = "]-->";
        private static readonly string MD5SALT = "CHECKSUM_SALT_PLACEHOLDER";
        private const string FILE_WARNING = "<!-- !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! -->\r\n"
                                             +"<!-- !!!!! THIS FILE IS CREATED AUTOMATICALLY. DO NOT MANUALLY EDIT THIS FILE, IT MAY BECOME UNUSABLE! !!!! -->\r\n"
                                             +"<!-- !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! -->\r\n";

        public static void WritePluginConfiguration(SEIPluginConfig config, string fileName)
        {
            // The arguments set no known types and at most 32767 objects in the graph, and keep
            // extension data. They also preserve object references, so an instance shared between
            // lists is written once and comes back as one object. Reading must use the same
            // settings.
            var serializer = new DataContractSerializer(typeof (SEIPluginConfig), null, 32767, false, true, null);
            try
            {
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, config);
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var reader = new StreamReader(stream))
                    {
                        // The warning block is part of the hashed text, so it must stay
                        // character-for-character identical for the checksum to match.
                        string content = FILE_WARNING + reader.ReadToEnd();
                        string checkSum = CHECKSUM_PREFIX + CreateMD5(content) + CHECKSUM_SUFFIX;
                        using(var writer = new StreamWriter(fileName))
                        {
                            // WriteLine ends the checksum line, which lets ReadLine split it off
                            // from the content again.
                            writer.WriteLine(checkSum);
                            writer.Write(content);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new SeiPluginConfigurationException(e.Message, e);
            }
        }

        public static SEIPluginConfig ReadPluginConfiguration(string fileName)
        {
            try
            {
                string fileXmlContent = String.Empty;
                using (var reader = new StreamReader(fileName))
                {
                    string checkSumLine = reader.ReadLine();
                    fileXmlContent = reader.ReadToEnd();
                    if (!CheckFileContent(fileXmlContent, checkSumLine))
                    {
                        // This is thrown inside the try, so the catch below wraps it once more and
                        // keeps the same message.
                        throw new SeiPluginConfigurationException(
                            "Invalid configuration file: Content does not match checksum. File has been edited.");
                    }
                }

                using (var reader = XmlDictionaryReader.CreateTextReader(StringToStream(fileXmlContent), new XmlDictionaryReaderQuotas()))
                {
                    var serializer = new DataContractSerializer(typeof (SEIPluginConfig), null, 32767, false, true, null);

                    // Passing true makes ReadObject check that the root element matches the
                    // contract name and namespace.
                    var pluginConfig = (SEIPluginConfig) serializer.ReadObject(reader, true);
                    return pluginConfig;
                }
            }
            catch (Exception e)
            {
                throw new SeiPluginConfigurationException(e.Message, e);
            }
        }

        #region private methodss

        private static bool CheckFileContent(string fileXmlContent, string firstLine)
        {
            // The shortest accepted line is 5 + 47 + 4 = 56 characters. Longer lines pass, but
            // only the 47 characters after the prefix are compared.
            if (!firstLine.StartsWith(CHECKSUM_PREFIX) || firstLine.Length < (MD5_LENGTH + CHECKSUM_PREFIX.Length + CHECKSUM_SUFFIX.Length))
                throw new SeiPluginConfigurationException("Invalid configuration file: Cannot find checksum.");

            var md5 = GetMD5Hash(firstLine);
            var checkSum = CreateMD5(fileXmlContent);

            return md5.Equals(checkSum);
        }

        private static string GetMD5Hash(string firstLine)
        {
            return firstLine.Substring(CHECKSUM_PREFIX.Length, MD5_LENGTH);
        }

        private static string CreateMD5( string content  )
        {
            // The salt is appended before hashing, so changing MD5SALT makes the checksum of every
            // existing file stop matching.
            byte[] encodedPassword = new UTF8Encoding().GetBytes(content + MD5SALT);
            byte[] hashedPassword = 
                ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(encodedPassword);
            string hashed = BitConverter.ToString(hashedPassword);
            return hashed;
        }

        private static MemoryStream StringToStream(string s)
        {
            var stream = new MemoryStream();
            // The writer is not disposed, because that would close the stream. It is flushed so
            // that all bytes reach the stream before it is rewound.
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
        #endregion
    }
}
