/*
 * Describes a user: profile, archive restriction, password policy, rights and flags. It also holds
 * a static URL access password, kept only in encrypted hex form. StaticURLAccessPassword is
 * excluded from XML and works on EncryptedURLAccessPassword: it decrypts when read and encrypts
 * when set. Password expiry uses LastPassChange plus PassExpireTime days.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.IdentityModel.Tokens;
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  [XmlRoot(ElementName = "User", IsNullable = false)]
  [XmlType(AnonymousType = true, TypeName = "User")]
  public class User : HeavyweightEntity
  {
    #region Additional table attributes

    public long ProfileID { get; set; }

    public long RestrictArchiveTime { get; set; }

    public bool AllowAviExport { get; set; }

    public long LastPassChange { get; set; }

    public int PassExpireTime { get; set; }

    public bool AllowPasswordChange { get; set; }

    #endregion //End of Additional attributes

    public bool UseActiveDirectorySupport;
    public string SecureId;
    public bool ForceSecurePassword { get; set; }

    public bool ForceSecureExportPassword { get; set; }

    public bool CommentNecessaryForArchiveMode { get; set; }

    /// <summary>
    /// List of rights that apply to the respective user
    /// </summary>
    public List<Right> Rights { get; }

    public bool CanManuallyRecord { get; set; }

    public bool EnableStaticURLAccess { get; set; }
    public string EncryptedURLAccessPassword { get; set; }

    // Do NOT serialize/deserialize
    [XmlIgnore]
    public string StaticURLAccessPassword
    {
      get
      {
        // With no stored value the getter returns an empty string without decrypting.
        if (EncryptedURLAccessPassword.IsNullOrEmpty())
          return string.Empty;

        var aesDec = new Base.Cryptography.AesDecryption(Base.Cryptography.AesGeneralPurposeKey.AESKeyBytes);
        // Reverses the setter: hex to bytes, decryption with the IV at the front, then bytes to
        // UTF-8.
        var decrypted = aesDec.DecryptWithPrependedIv(StringUtils.StringToByteArrayHex(EncryptedURLAccessPassword));

        return StringUtils.ByteArrayToStringUTF8(decrypted);
      }

      set
      {
        // Encrypt it before saving and set it
        if (!string.IsNullOrWhiteSpace(value))
        {
          var aesEnc = new Base.Cryptography.AesEncryption(Base.Cryptography.AesGeneralPurposeKey.AESKeyBytes);
          var utf8 = StringUtils.StringToByteArrayUTF8(value);
          var encrypted = aesEnc.Encrypt(utf8);
          EncryptedURLAccessPassword = StringUtils.ByteArrayToStringHex(encrypted);
        }
      }
    }

    public bool ExtendForNonOperatingDays {get;set;}
    public bool RestrictOperatingHours { get; set; }
    public bool AllowFullCurrentDay { get; set; }

    public User()
    {
      Description = string.Empty;
      Rights = new List<Right>();

      CommentNecessaryForArchiveMode = false;

      // A new user starts at -1 here, not at the zero default.
      RestrictArchiveTime = -1;
      CanManuallyRecord = true;
    }

    /// <summary>
    /// Stamps the current time; IsPasswordExpired counts from this value.
    /// </summary>
    public void UpdateLastPassChange()
    {
      LastPassChange = TimeConversion.NowAsLong;
    }

    public bool IsPasswordExpired()
    {
      // Zero or a negative value means the password never expires.
      if (PassExpireTime <= 0)
        return false;

      System.DateTime changeTime = TimeConversion.LongToDateTime(LastPassChange);
      // A change on the 1st with PassExpireTime 30 expires once the current time passes the 31st
      // at the same time of day.
      System.DateTime expireTime = changeTime.AddDays(PassExpireTime);

      return System.DateTime.Now > expireTime;
    }

    public override string ToString()
    {
      return string.Format("{0} {1}({2}), {3}, Profile {4}", GetType().Name, Name, ID, Enabled ? "Enabled" : "Not enabled", ProfileID);
    }
  }
}
