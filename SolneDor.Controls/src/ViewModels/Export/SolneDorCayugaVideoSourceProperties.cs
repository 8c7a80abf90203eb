/*
 * Identifies a camera by name, numeric id and installation for the export UI and for saved
 * configurations, and can copy itself.
 */
using VMS.Contract.Controller;
using System.Windows.Media;
using System;
using System.Xml.Serialization;
using Lanratra.Media.Contract.Interfaces;

namespace  SolneDor.Controls.ViewModels.Export
{
    public class SolneDorCayugaVideoSourceProperties : IVideoSourceProperties, ICameraIdentifier, ICloneable
    {
        public SolneDorCayugaVideoSourceProperties()
        { }

        public SolneDorCayugaVideoSourceProperties(string cameraName, long cameraId, Guid installationId, ImageSource cameraIcon)
        {
            Name = cameraName;
            Id = cameraId;
            InstallationId = installationId;
            Icon = cameraIcon;
        }

        public string Name { get; set; }

        /// <summary>
        /// Left out of XML, so a deserialized instance has a null icon.
        /// </summary>
        [XmlIgnore]
        public ImageSource Icon { get; set; }

        public long Id { get; set; }
        public long CameraId  { get { return Id; } }
        public string CameraName { get {return Name; } }
        public Guid InstallationId { get; set; }
        public string Identifier
        {
            // The id as a decimal string, for example 42 gives "42".
            get { return string.Format("{0}", Id); }
        }

        public override string ToString()
        {
            // Gives an empty string rather than null when no name is set.
            return Name ?? "";
        }

        public Object Clone()
        {
            // The icon is cloned, not shared; a null icon stays null.
            return new SolneDorCayugaVideoSourceProperties(Name, Id, InstallationId, (Icon?.Clone() as ImageSource));
        }
    }
}
