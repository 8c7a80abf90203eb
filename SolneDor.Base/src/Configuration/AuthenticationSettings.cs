/*
 * Holds login settings, keeping the two passwords in serialized form only as bytes protected with
 * Windows DPAPI for the current user. The Pass and Pass2 properties convert between plain text and
 * those byte arrays on every get and set, and both turn failures into empty values rather than
 * exceptions. Transient fields and the combined AD flag are excluded from XML, while the AD flag
 * itself is stored under two element names.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SolneDor.Base.Configuration
{
    public class AuthenticationSettings
    {
        /// <summary>
        /// Passed as extra entropy to both Protect and Unprotect; decryption needs the same bytes,
        /// so changing them leaves stored passwords unreadable and the getters return empty
        /// strings.
        /// </summary>
        private readonly byte[] _entropy =
        {
            (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0,
            (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0
        };

        public bool AutoLogin;

        /// <summary>
        /// These Transient values live in memory only and are never written to XML.
        /// </summary>
        [XmlIgnore]
        public string TransientUsername;
        [XmlIgnore]
        public string TransientPass;
        [XmlIgnore]
        public string TransientPass2;
        [XmlIgnore]
        public string TransientProfile;

        public string Username;
        /// <summary>
        /// The two fields map to element names differing only in letter case, so settings written
        /// with either spelling are read back.
        /// </summary>
        [XmlElement(ElementName = "UseAdLogin")]
        public bool UseAdLoginSinceR9;

        [XmlElement(ElementName = "UseADLogin")]
        public bool UseAdLoginR8;

        [XmlIgnore]
        public bool UseAdLogin
        {
            // Either stored flag enables AD login; the setter writes both so they agree
            // afterwards.
            get => UseAdLoginR8 || UseAdLoginSinceR9;
            set 
            {
                UseAdLoginR8 = value;
                UseAdLoginSinceR9 = value;
            }
        }
        public string ActiveDirectoryServer;
        public long ProfileID;
        public bool AllowSavingOfCredentials = true;

        /// <summary>
        /// Serialized forms of Pass and Pass2; only these reach XML.
        /// </summary>
        public byte[] PassEncrypted;
        public byte[] Pass2Encrypted;

        [XmlIgnore]
        public string Pass 
        {
            get 
            {
                var dpass = string.Empty;
                // Null, empty or undecryptable data, for example bytes protected by another
                // Windows user, all yield an empty string.
                if (PassEncrypted != null && PassEncrypted.Length > 0)
                {
                    try
                    {
                        var decodedValues = ProtectedData.Unprotect(PassEncrypted, _entropy,
                                                                    DataProtectionScope.CurrentUser);
                        dpass = Encoding.UTF8.GetString(decodedValues);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return dpass; 
            }
            set 
            {
                // Clearing stores an empty array rather than null, so the field is non-null after
                // any set.
                if (string.IsNullOrEmpty(value))
                {
                    PassEncrypted = new byte[] { };
                    return;
                }

                try
                {
                    var utf8 = Encoding.UTF8.GetBytes(value);
                    var pssEncrypted = ProtectedData.Protect(utf8, _entropy, DataProtectionScope.CurrentUser);
                    PassEncrypted = pssEncrypted;
                }
                catch (Exception ex)
                {
                    PassEncrypted = new byte[] { };
                }
            }
        }

        /// <summary>
        /// Same protection scheme as Pass, applied to Pass2Encrypted.
        /// </summary>
        [XmlIgnore]
        public string Pass2
        {
            get
            {
                var dpass = string.Empty;
                if (Pass2Encrypted != null && Pass2Encrypted.Length > 0)
                {
                    try
                    {
                        var decodedValues = ProtectedData.Unprotect(Pass2Encrypted, _entropy,
                                                                    DataProtectionScope.CurrentUser);
                        dpass = Encoding.UTF8.GetString(decodedValues);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return dpass;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Pass2Encrypted = new byte[] { };
                    return;
                }

                try
                {
                    var utf8 = Encoding.UTF8.GetBytes(value);
                    var pssEncrypted = ProtectedData.Protect(utf8, _entropy, DataProtectionScope.CurrentUser);
                    Pass2Encrypted = pssEncrypted;
                }
                catch (Exception ex)
                {
                    Pass2Encrypted = new byte[] { };
                }
            }
        }

        /// <summary>
        /// Assigning empty passwords runs the setters, so both encrypted arrays start empty rather
        /// than null.
        /// </summary>
        public AuthenticationSettings()
        {
            AutoLogin = false;
            UseAdLogin = false;
            Username = string.Empty;
            Pass = string.Empty;
            Pass2 = string.Empty;
            ProfileID = -1;
        }
    }
}
