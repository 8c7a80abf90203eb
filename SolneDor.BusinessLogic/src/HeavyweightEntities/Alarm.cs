using SolneDor.Base;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [XmlRoot(ElementName = "Alarm", IsNullable = false)]
    [XmlType(TypeName = "Alarm", AnonymousType = true)]
    public class Alarm : HeavyweightEntity
    {
        private const string CLASS_NAME = "Alarm";
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(Alarm));

        private readonly AlarmInformation _alarmInformation;

        public long? TPID;

        public bool DoNotRestoreUI;
        /// <summary>
        /// Smaller numbers rank higher. NumberOfBeeps tests Priority against PRIORITYHIGH and
        /// PRIORITYMIDDLE with &lt;=, and ComparePriority subtracts priorities.
        /// </summary>
        public const int PRIORITYHIGH = 30;
        public const int PRIORITYMIDDLE = 99;
        public const int PRIORITYDEFAULT = 150;
        public const int PRIORITYHIGHEST = 10;
        public const int PRIORITYLOWEST = 190; //PIT#8756: PRIORITYMANUAL muss höher/später sein als PRIORITYLOWEST
        public const int PRIORITYMANUAL = 191;
        public bool StartIfEqual, EndWithServer, StartOnTrigger;
        public bool OnlyRemoveWhenEndedAndConfirmed;
        [XmlIgnore]
        private int _priorityProperty = PRIORITYDEFAULT;
        [XmlIgnore]
        public System.Drawing.Color ForegroundColor;
        [XmlIgnore]
        public System.Drawing.Color BackgroundColor;
        /// <summary>
        /// Reference color for HasDefaultBackgroundColor. Field initializers run before the
        /// constructor body, so it is already White when the constructor copies it into
        /// BackgroundColor.
        /// </summary>
        [XmlIgnore]
        public System.Drawing.Color DefaultBackgroundColor = System.Drawing.Color.White;

        //Email
        public string EmailSubject = "";
        public string EmailBody = "";
        public List<long> EmailReceivers = new List<long>();
        public List<long> EmailVideoSources = new List<long>();

        //FTP
        public long AlarmFPS = -1; //Legacy

        //Trigger
        public long PreAlarm;
        public ComplexTrigger ComplexTriggerInfo = new ComplexTrigger();
        public bool UseComplexTriggers;
        /// <summary>
        /// XmlElement on a list makes XmlSerializer write each ID as its own repeated element, with
        /// no wrapping array element.
        /// </summary>
        [XmlElement(typeof(long))]
        public List<long> StartTriggerIDs;

        //Service Action
        [XmlElement(typeof(ServiceAction))]
        public List<ServiceAction> StartServiceActions;

        //Mail / FTP Format (only for AlarmTrigger)
        public int EmailFormat;
        public int FtpFormat;

        //Profiles
        [XmlElement(typeof(long))]
        public List<long> ProfileIDs;

        //Client Action
        [XmlElement(typeof(ClientAction))]
        public List<ClientAction> ClientActions;

        //Client Layer Action
        [XmlElement(typeof(ClientLayerAction))]
        public List<ClientLayerAction> ClientLayerActions;

        //End trigger
        [XmlElement(typeof(long))]
        public List<long> EndTriggerIDs;

        //End Service action
        [XmlElement(typeof(ServiceAction))]
        public List<ServiceAction> EndServiceActions;

        //PA specific
        public long Duration = 60000;
        /// <summary>
        /// Maps the serialized Description element, because the Description property itself is
        /// XmlIgnore. The Description getter falls back to this field when the base description is
        /// empty.
        /// </summary>
        [XmlElement(ElementName = "Description")]
        public string BackwardCompatibilityDescription = string.Empty;
        public string PopupMessage = "";
        /// <summary>
        /// SoundOnActivate is read and written under the element name Beep.
        /// </summary>
        [XmlElement("Beep")]
        public bool SoundOnActivate;
        public bool SoundOnTrigger;
        public ExternalProgram ExternalProgram = new ExternalProgram();

        public long PTZPriority;

        public long PTZPriorityTimeout;

        /// <summary>
        /// Gives log prefixes such as "Alarm&lt;Door/42&gt;" for IsAffectedBy.
        /// </summary>
        protected override string GetName()
        {
            return "Alarm<" + Name + "/" + ID + ">";
        }

        public int Priority
        {
            get
            {
                return _priorityProperty;
            }
            set
            {
                _priorityProperty = value;
                // MediaID follows the priority. For example, Priority 30 gives MediaID 12030, and
                // the default 150 gives 12150.
                MediaID = 12000 + Priority;
            }
        }

        public Alarm() : this(-1, "unnamed", (long)-1)
        {

            _alarmInformation = new AlarmInformation();
        }

        /// <summary>
        /// The constructor sets Priority through the property, so MediaID ends up as 12150 whatever
        /// mediaID was passed to the base constructor.
        /// </summary>
        public Alarm(long id, string name, long mediaID)
            : base(id, name, EntityType.ALARM, mediaID)
        {
            DoNotRestoreUI = false;
            StartIfEqual = true;
            EndWithServer = true;
            StartOnTrigger = true;
            OnlyRemoveWhenEndedAndConfirmed = false;
            MustBeActiveToBeConfirmable = false;
            Priority = PRIORITYDEFAULT;
            ForegroundColor = Color.Black;
            BackgroundColor = DefaultBackgroundColor;
            StartTriggerIDs = new List<long>();
            StartServiceActions = new List<ServiceAction>();
            ProfileIDs = new List<long>();
            ClientActions = new List<ClientAction>();
            ClientLayerActions = new List<ClientLayerAction>();
            EndTriggerIDs = new List<long>();
            EndServiceActions = new List<ServiceAction>();

            _alarmInformation = new AlarmInformation();
        }

        //PIT#7447
        public long CustomSoundId;
        public bool UseCustomSound;
        public bool LoopSound;

        public static Alarm CreateManualRecordingAlarm()
        {
            Alarm a = new Alarm();
            a.Name = Resource1.Alarm_NameManualRecording;
            // MediaID is set to 11996 here, and the priority is then written to the backing field.
            // Going through Priority instead would overwrite MediaID with 12191.
            a.MediaID = 11996;
            a._priorityProperty = PRIORITYMANUAL;
            return a;
        }

        public bool HasDefaultBackgroundColor
        {
            get
            {
                // Compares the ARGB components instead of using Color equality. Color.Equals also
                // compares the named-color state, so a White built from ARGB would not equal
                // Color.White, even though the components match.
                return BackgroundColor.R == DefaultBackgroundColor.R &&
                    BackgroundColor.G == DefaultBackgroundColor.G &&
                        BackgroundColor.B == DefaultBackgroundColor.B &&
                            BackgroundColor.A == DefaultBackgroundColor.A;
            }
        }

        [XmlIgnore]
        public bool IsLowPriorityAlarm
        {
            // Passes the current Priority to the shared AlarmInformation instance. The middle,
            // high and manual checks below work the same way.
            get { return _alarmInformation.IsLowPriority(Priority); }
        }

        /// <summary>
        /// Whether an alarm of this priority is a low priority one (the alarm pages check a priority not saved yet).
        /// </summary>
        public static bool IsLowPriority(int priority)
        {
            // A static method has no instance field to use, so it builds a fresh AlarmInformation
            // for each call.
            return new AlarmInformation().IsLowPriority(priority);
        }

        [XmlIgnore]
        public bool IsMiddlePriorityAlarm
        {
            get { return _alarmInformation.IsMiddlePriority(Priority); }
        }

        [XmlIgnore]
        public bool IsHighPriorityAlarm
        {
            get { return _alarmInformation.IsHighPriority(Priority); }
        }

        [XmlIgnore]
        public bool IsManualRecordingAlarm
        {
            get { return _alarmInformation.IsManualRecording(Priority); }
        }

        [XmlIgnore]
        public int NumberOfBeeps
        {
            get
            {
                // For example, priority 10 gives 3 beeps, 50 gives 2 and 150 gives 1.
                if (Priority <= PRIORITYHIGH)
                {
                    return 3;
                }
                if (Priority <= PRIORITYMIDDLE)
                {
                    return 2;
                }
                return 1;
            }
        }

        public int ComparePriority(Alarm a)
        {
            // The result is positive when this alarm ranks higher (has the smaller number). For
            // example, this alarm at 30 against one at 150 returns 120.
            return a.Priority - Priority;
        }

        public bool ShouldSerializeTPID()
        {
            // XmlSerializer calls ShouldSerializeTPID and leaves the TPID element out when it is
            // null.
            return TPID.HasValue;
        }

        [XmlIgnore]
        public long TimeID
        {
            // Maps null to -1. The setter stores any negative value as null, so a value of -5
            // reads back as -1.
            get { return TPID.HasValue ? TPID.Value : -1; }
            set
            {
                if (value < 0)
                {
                    TPID = null;
                }
                else
                {
                    TPID = value;
                }
            }
        }

        /// <summary>
        /// if true - this alarm it will only be possible to confirm if it is currently active
        /// </summary>
        public bool MustBeActiveToBeConfirmable { get; set; }

        public string ForegroundColorHtml
        {
            // The Color fields are XmlIgnore, so these HTML strings carry them. ToHtml gives a
            // color name or #RRGGBB, and FromHtml parses it back.
            get { return ColorTranslator.ToHtml(ForegroundColor); }
            set { ForegroundColor = ColorTranslator.FromHtml(value); }
        }

        public string BackgroundColorHtml
        {
            get { return ColorTranslator.ToHtml(BackgroundColor); }
            set { BackgroundColor = ColorTranslator.FromHtml(value); }
        }

        [XmlIgnore]
        public override string Description
        {
            get
            {
                // Data that only has the legacy Description element still shows a description,
                // through the fallback above.
                if (base.Description == string.Empty && BackwardCompatibilityDescription != string.Empty)
                {
                    return BackwardCompatibilityDescription;
                }
                else
                {
                    return base.Description;
                }
            }
            set
            {
                base.Description = value;
            }
        }

        public override bool IsAffectedBy(long entityID)
        {
            string nameOfMethod = "[" + GetName() + ".IsAffectedBy]";
            _log.Debug(nameOfMethod, " " + entityID);

            // Beyond the base check, this matches profile IDs, start and end trigger IDs, the
            // action and service IDs of both service action lists, and the layer IDs of the client
            // layer actions.
            if (base.IsAffectedBy(entityID))
                return true;
            if (ProfileIDs.Contains(entityID))
                return true;
            if (StartTriggerIDs.Contains(entityID))
                return true;
            if (EndTriggerIDs.Contains(entityID))
                return true;
            foreach (ServiceAction c in StartServiceActions)
            {
                if (c.ActionID == entityID)
                    return true;
                if (c.ServiceID == entityID)
                    return true;
            }
            foreach (ServiceAction c in EndServiceActions)
            {
                if (c.ActionID == entityID)
                    return true;
                if (c.ServiceID == entityID)
                    return true;
            }
            foreach (ClientLayerAction c in ClientLayerActions)
            {
                if (c.LayerID == entityID)
                    return true;
            }

            _log.Debug(nameOfMethod, "return true");
            return false;
        }

        [XmlIgnore]
        public bool MustBeActiveToBeConfirmableEnabledAndSet
        {
            get
            {
                // The flag only takes effect for high and middle priority alarms. Low priority and
                // manual recording alarms ignore it.
                return MustBeActiveToBeConfirmable && (IsHighPriorityAlarm || IsMiddlePriorityAlarm);
            }
        }
    }
}
