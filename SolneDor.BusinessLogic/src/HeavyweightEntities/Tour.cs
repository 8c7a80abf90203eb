using System.Collections;
using System.Xml.Serialization;

using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> Die Tour Entitäten enthält die Ablaufverwaltung inclusive Beschreibung des Ablaufs aller Tours </summary>
    [XmlRoot(ElementName = "TourEntity", IsNullable = false)]
    [XmlType(TypeName = "TourEntity", AnonymousType = true)]
    public class Tour : HeavyweightEntity
    {
        /// <summary>
        /// Per-instance logger; nothing in this class writes to it.
        /// </summary>
        ILogger _log = LoggerFactory.GetLogger(typeof(Tour));

        #region private constant values

        /// <summary>
        /// Der Name der Klasse
        /// </summary>
        private const string Class = "Tour";

        #endregion

        #region override Name property
        /// <summary>
        /// Der Name der Entität
        /// </summary>
        protected override string GetName()
        {
            // Display and log name, for example "Tour<Lobby/12>".
            return "Tour<" + this.Name + "/" + ID.ToString() + ">";
        }
        #endregion

        /// <summary> Enthält die Sequenzengruppen </summary>
        [XmlElement(typeof(TourGroup))]
        public ArrayList TourGroups;

        /// <summary> Enthält die Preset- & PTZ-Änderungszeiten </summary>
        [XmlElement(typeof(TourTime))]
        public ArrayList TourTimes;

        /// <summary> Zeit zwischen dem manuellen Stoppen der Tour und der Fortsetzung des Automatischen Modus </summary>
        public long DeadTime;

        /// <summary> Definiert die Priorität der aktuellen TOUR für die PTZ Steuerung </summary>
        public long PTZPriority;

        /// <summary> Definiert die Dauer in ms bis die PTZPriorität von nicht priorisierten Steurbefehlen überstimmt wird </summary>
        public long PTZPriorityTimeout;

        #region Constructor

        /// <summary>
        /// Ermöglicht XmlSerialialisierung für ein öffentliches, nicht benutzbares Tour-Objekt.
        /// </summary>
        public Tour()
            : this(-1, "Tour", (EntityType)EntityTypes.ManualTourControl,
                (long)HeavyweightEntities.MediaID.HWIcon_toh_cool_115_library_office_design_136_136)
        {
        }

        /// <summary> Der Konstruktor. </summary>
        /// <param name="id">Die ID</param>
        /// <param name="name">Der Name</param>
        /// <param name="type">REID = 73 (Tour)</param>
        /// <param name="mediaID">Die Media-ID</param>
        public Tour(long id, string name, EntityType type, long mediaID)
            : base(id, name, type, mediaID)
        {
            // Both lists are created here, so a new tour starts with empty lists instead of null.
            // Deserialization fills them with TourGroup and TourTime elements.
            this.TourGroups = new ArrayList();
            this.TourTimes = new ArrayList();
            // A manual stop holds automatic mode for 10000 ms, that is 10 seconds, unless
            // configured otherwise. PTZPriority and PTZPriorityTimeout stay at 0.
            this.DeadTime = (long)10000;
        }
        #endregion

    }
}
