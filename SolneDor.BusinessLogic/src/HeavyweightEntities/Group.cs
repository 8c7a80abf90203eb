using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>
  /// The XML root and type name is "Group".
  /// </summary>
  [XmlRoot(ElementName = "Group", IsNullable = false)]
  [XmlType(AnonymousType = true, TypeName = "Group")]
  public class Group : HeavyweightEntity
  {
    /// <summary>
    /// List of rights that apply to the respective group
    /// </summary>
    public List<Right> Rights;

    public List<long> Users;

    #region Additional attributes for DB table Group

    public long ProfileID { get; set; }

    public long RestrictArchiveTime { get; set; }

    public long TimeID { get; set; }

    public long DigitalInputID { get; set; }

    #endregion

    #region BackgroundColor

    /// <summary>
    /// The BackgroundColor that should be applied to every user of that group, unless the user has its own value
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color BackgroundColor;

    /// <summary>
    /// The BackgroundColor as html color string
    /// Color template can be found for example on: http://html-color-codes.info/web-safe-colors/
    /// </summary>
    public string BackgroundColorHtml
    {
      // FromHtml accepts forms such as "#FF0000" or named colours. An unparseable string throws
      // while deserializing.
      get { return System.Drawing.ColorTranslator.ToHtml(BackgroundColor); }
      set { BackgroundColor = System.Drawing.ColorTranslator.FromHtml(value); }
    }
    #endregion

    // This should be part of a right
    public bool UseActiveDirectorySupport { get; set; }

    public bool ForceSecureExportPassword { get; set; }

    /// <summary>
    /// DEPRECATED!!!!!!!!!!!!!!!!!
    /// -> will no longer be used after version 7.3
    /// </summary>
    public bool CommentNecessaryForArchiveMode { get; set; }
    public bool CanManuallyRecord { get; set; }

    public string SecureId { get; set; }

    public List<string> ValidHostnames { get; set; }

    public bool ExtendForNonOperatingDays { get; set; }
    public bool RestrictOperatingHours { get; set; }
    public bool AllowFullCurrentDay { get; set; }

    public Group()
    {
      Description = string.Empty;

      // -1 marks that no time or digital input is assigned.
      TimeID = -1;
      DigitalInputID = -1;

      Rights = new List<Right>();
      Users = new List<long>();

      // Old XMl files will have CommentNecessaryForArchiveMode set to false due to wrong Default value -> Overridden by BL loader
      UseActiveDirectorySupport = false;
      CommentNecessaryForArchiveMode = false;
      // Manual recording is allowed by default.
      CanManuallyRecord = true;
      ValidHostnames = new List<string>();
    }

    public override string ToString()
    {
      return string.Format("{0} {1}({2}), {3}, Profile {4}", GetType().Name, Name, ID, Enabled ? "Enabled" : "Not enabled", ProfileID);
    }
  }
}
