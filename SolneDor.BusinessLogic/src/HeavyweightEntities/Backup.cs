/*
 * Backup settings entity holding location, zip, rollover, time and frequency, plus a password.
 * Frequency and BackupPassword are typed views over raw serialized fields. FrequencyProperty is
 * typed object, and XmlSerializer may hand it back as a boxed int or as arrays of XML nodes. The
 * Frequency getter therefore tries each form in turn, and -1 means unset. The password is stored
 * as Base64 of its UTF-8 bytes.
 */
using SolneDor.Base;
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class Backup : HeavyweightEntity
    {
        private const string ClassName = "Backup";

        [XmlElement("location")]
        public string Location = "";

        [XmlElement("name")]
        [Obsolete("Obsolete since 6.0.0")]
        public string FileName = "";

        [XmlElement("zip")]
        public bool Zipped = true;

        /// <summary>
        /// Typed object, so deserialized content can arrive as XmlText[] or XmlNode[]. Read it
        /// through Frequency.
        /// </summary>
        [XmlElement("frequency")]
        public Object FrequencyProperty;

        [XmlElement("time")]
        public long Time;

        [XmlElement("rollover")]
        public bool Rollover = false;

        [XmlElement("BackupPassword")]
        public string BackupPasswordBase64;

        protected override string GetName()
        {
            return ClassName + "<" + Name + "/" + ID + ">";
        }

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(Backup));

        [XmlIgnore]
        public string BackupPassword
        {
            get
            {
                if (BackupPasswordBase64 == null)
                {
                    return null;
                }
                // Decodes Base64 back to UTF-8 text. For example, "YWJj" gives "abc". Text that is
                // not valid Base64 throws FormatException.
                return Encoding.UTF8.GetString(Convert.FromBase64String(BackupPasswordBase64));
            }
            set
            {
                // A null value is ignored, so the stored password stays as it was.
                if (value != null)
                {
                    BackupPasswordBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
                }
            }
        }

        [XmlIgnore]
        public int Frequency
        {
            get
            {
                string nameOfMethod = "[" + GetName() + ".Frequency.get]";
                _log.Debug(nameOfMethod, " [" + FrequencyProperty?.ToString() + "]");

                // Null means unset and returns -1, the reverse of the setter, which stores
                // negatives as null.
                if (FrequencyProperty == null)
                    return -1;

                try
                {
                    // The unboxing cast only succeeds when a boxed int is stored, as after the
                    // setter. Otherwise it throws, the exception is logged, and the next form is
                    // tried.
                    return (int)FrequencyProperty;
                }
                catch (Exception e)
                {
                    _log.Info(nameOfMethod, " no int: " + e.Message);
                }
                try
                {
                    XmlText[] xmlTexts = FrequencyProperty as XmlText[];
                    if (xmlTexts != null && xmlTexts.Length == 1)
                    {
                        // Parses a single text node after trimming. For example, " 3 " gives 3.
                        return int.Parse(xmlTexts[0].Value.Trim());
                    }
                }
                catch (Exception e)
                {
                    _log.Info(nameOfMethod, " no xmltext[ ]", e.Message);
                }
                try
                {
                    // If the value is not an XmlNode[], xmlNodes is null and reading Length
                    // throws, which the outer catch logs. Otherwise the first node whose Value
                    // parses is returned, and nodes that fail to parse are skipped.
                    XmlNode[] xmlNodes = FrequencyProperty as XmlNode[];
                    for (int i = 0; i < xmlNodes.Length; i++)
                    {
                        _log.Debug(nameOfMethod, " " + xmlNodes[i].Name + " = " + xmlNodes[i].Value);
                        try
                        {
                            return int.Parse(xmlNodes[i].Value);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.Info(nameOfMethod, " no xmlnode[ ] " + e.Message);
                }
                // -1 is returned when no form produces an int.
                return -1;
            }
            set
            {
                // Any negative value clears the field, so reading it back gives -1.
                if (value < 0)
                {
                    FrequencyProperty = null;
                }
                else
                {
                    FrequencyProperty = value;
                }
            }
        }

        [XmlIgnore]
        public bool IsPasswordSet
        {
            get
            {
                // True only when a non-empty Base64 string is stored.
                return !string.IsNullOrEmpty(BackupPasswordBase64);
            }
        }
    }
}
