using System;

namespace Lanratra.Analytics.Contract.Enums
{
    /// <summary>
    /// The state that the back-end/device had when triggering the <c>ChannelStateChanged</c> event.
    /// </summary>
    public enum ChannelState
    {
        /// <summary>No data coming in from the camera.</summary>
        BAD_SIGNAL,
        /// <summary>Data is coming in, but it is from an unknown view.</summary>
        UNKNOWN_VIEW,
        /// <summary>Data is coming in, and it is from a known view.</summary>
        GOOD_VIEW,
        /// <summary>Data is coming in, but it does not match with the expected view.</summary>
        INVALID_VIEW,
        /// <summary>Data is coming in, but it does not match with any known view.</summary>
        SEARCHING_FOR_VIEW,
        /// <summary>Channel does not know the state!</summary>
        UNKNOWN_STATE,
        /// <summary>Channel is in the process of starting up after channel enabled.</summary>
        STARTING_CHANNEL,
        /// <summary>Channel is in the process of stopping after channel disabled.</summary>
        STOPPING_CHANNEL,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Offline,
        BadSignal = BAD_SIGNAL,
        UnknownView = UNKNOWN_VIEW
    }
    
    /// <summary>
    /// Used for LprData.PlateColor and TextColor. BLACK is 0, so a new LprData reports black plate
    /// and text until the back-end sets them.
    /// </summary>
    public enum Color
    {
        /// <summary>
        /// This is not a flags enum. Each value names exactly one color, from BLACK = 0 to MAGENTA
        /// = 8.
        /// </summary>
        BLACK, WHITE, GREY, RED, GREEN, BLUE, YELLOW, CYAN, MAGENTA
    }
    
    /// <summary>The country code indicates which LPR format is used to decode the string and
    /// how it should be output.</summary>
    public enum CountryCode
    {
        /// <summary>
        /// Values are explicit, and a serialized LprData carries them as numbers, so existing
        /// members must never be renumbered; new ones need unused values. Enum.GetValues sorts by
        /// unsigned magnitude, so INVALID (-1) comes last, not first.
        /// </summary>
        INVALID                            = -1,
        /// <summary>
        /// A new LprData's CountryCode is 0, which is UNKNOWN, not INVALID.
        /// </summary>
        UNKNOWN                            = 0,
        HUNGARY                            = 1,
        UKRAINE                            = 2,
        RUSSIA                             = 3,
        LITHUANIA                          = 4,
        CZECH_REPUBLIC                     = 5,
        LATVIA                             = 6,
        AUSTRIA                            = 7,
        GERMANY                            = 8,
        ROMANIA                            = 9,
        SLOVAKIA                           = 10,
        POLAND                             = 11,
        NETHERLANDS                        = 12,
        FRANCE                             = 13,
        TAIWAN                             = 14,
        BRASILIA                           = 15,
        KOREA                              = 16,
        ITALY                              = 17,
        CHILE                              = 18,
        SLOVENIA                           = 19,
        MALTA                              = 20,
        SPAIN                              = 21,
        SINGAPORE                          = 22,
        BOSNIA_HERZEGOVINA                 = 23,
        SAN_MARINO                         = 24,
        SWITZERLAND                        = 25,
        SWEDEN                             = 26,
        BELGIUM                            = 27,
        GREAT_BRITAIN                      = 28,
        DENMARK                            = 29,
        ANDORRA                            = 30,
        CROATIA                            = 31,
        SERBIA                             = 32,
        GREECE                             = 33,
        LUXEMBOURG                         = 34,
        IRELAND                            = 35,
        PORTUGAL                           = 36,
        THAILAND                           = 37,
        MEXICO                             = 38,
        SOUTH_AFRICA                       = 39,
        MACEDONIA                          = 40,
        BULGARIA                           = 41,
        ALBANIA                            = 42,
        ICELAND                            = 43,
        NEW_ZEALAND                        = 44,
        QATAR                              = 45,
        BELARUS                            = 46,
        TURKEY                             = 47,
        GEORGIA                            = 48,
        COLOMBIA                           = 49,
        SAUDI_ARABIA                       = 50,
        OMAN                               = 51,
        KUWAIT                             = 52,
        BAHRAIN                            = 53,
        FINLAND                            = 54,
        ESTONIA                            = 55,
        JORDAN                             = 56,
        IRAN                               = 57,        
        /// <summary>
        /// UNITED_ARAB_EMIRATES_* fill 58 through 66 without gaps. Code that treats them as one
        /// country can test that range, but only while it stays contiguous.
        /// </summary>
        UNITED_ARAB_EMIRATES_CD             = 58,
        UNITED_ARAB_EMIRATES_DUBAI          = 59,
        UNITED_ARAB_EMIRATES_ABU_DHABI      = 60,
        UNITED_ARAB_EMIRATES_AJMAN          = 61,
        UNITED_ARAB_EMIRATES_FUJAIRAH       = 62,
        UNITED_ARAB_EMIRATES_SHARJAH        = 63,
        UNITED_ARAB_EMIRATES_UMMAL_QUWAIN   = 64,
        UNITED_ARAB_EMIRATES_RAS_AL_KHAIMAH = 65,
        UNITED_ARAB_EMIRATES_UNKNOWN        = 66,
        NORWAY                             = 67,
        LEBANON                            = 68,
        ARGENTINA                          = 69,
        MONACO                             = 70,
        LIECHTENSTEIN                      = 71,
        KAZAKHSTAN                         = 72,
        MOROCCO                            = 73,
        CHINA                              = 74,
        REPUBLIC_OF_KOREA                  = 75,
        /// <summary>
        /// AUSTRIA_OLD (76) is separate from AUSTRIA (7). A check for Austrian plates has to
        /// include both.
        /// </summary>
        AUSTRIA_OLD                        = 76,
        /// <summary>
        /// Germany has several codes: 8, 77 and 79 to 86. A check for German plates that compares
        /// only against GERMANY misses the rest.
        /// </summary>
        GERMANY_OLD                        = 77,
        MOLDOVA                            = 78,
        GERMANY_TEMP                       = 79,
        GERMANY_TEST                       = 80,
        GERMANY_OLDTIMER                   = 81,
        GERMANY_SEASON                     = 82,
        GERMANY_TEMP_OLD                   = 83,
        GERMANY_TEST_OLD                   = 84,
        GERMANY_OLDTIMER_OLD               = 85,
        GERMANY_SEASON_OLD                 = 86,
        /// <summary>
        /// These three sit outside the dense -1..86 run. Lookups indexed by value, or code that
        /// assumes contiguous values, must handle 399, 598 and 599 separately.
        /// </summary>
        AUS = 399,
        USA = 599,
        /// <summary>
        /// CAN (598) is declared after USA (599), so declaration order differs from numeric order.
        /// </summary>
        CAN = 598
    }
    
    /// <summary>This enum allows to discriminate whether a detected license plate
    /// is in driving direction or in reverse driving direction, e.g. driving lane
    /// or counter lane.</summary>
    public enum Direction
    {
        /// <summary>
        /// APPROACHING is 0, so any Direction left at its default reads as APPROACHING. LprData
        /// explicitly starts at UNKNOWN; other holders of a Direction do not.
        /// </summary>
        APPROACHING,
        LEAVING,
        /// <summary>
        /// UNKNOWN is 2, the last value. Range checks over Direction must include it.
        /// </summary>
        UNKNOWN
    }

    /// <summary>
    /// This class allows to filter detections that are of this class and that appear in rules and also allows to
    /// write what class a detection is.
    /// </summary>
    [Flags]
    public enum ObjectTrackingClassification
    {
        /// <summary>For this rule: Will trigger if any human is seen within the rule, will
        /// report that type for all humans.</summary>
        HUMAN = 1,
        /// <summary>For this rule: Will trigger if any vehicle is seen within the rule, will
        /// report that type for all vehicles.</summary>
        VEHICLE = 2,
        /// <summary>For this rule: Will trigger if any unknown type of object is seen within
        /// the rule, will kind of report that type for all human and vehicles.</summary>
        UNKNOWN = 4,
        /// <summary>For this rule: Will trigger if any face is seen within the rule, will
        /// report that type for all faces.</summary>
        FACE = 8,
        /// <summary>For this rule: Will trigger if any text area is seen within the rule, will
        /// report that type for all text-areas."</summary>
        TEXT = 16,
        /// <summary>For this trigger: Will trigger if any moving and taken object was left within the rule area, don't care if its vehicle or human. Will report that type for all objects that were left.</summary>
        LEFT_STATIONARY_OBJECT = 32,
        /// <summary>For this trigger: Will trigger if any moving object left from place where it was taken before.</summary>
        EMPTY_PLACE_OF_A_TAKEN_STATIONARY_OBJECT = 64,
        /// <summary>For this trigger: Will trigger if any moving object was taken within the rule area, don't care if its vehicle or human. Will report that type for all objects that were taken.</summary>
        TAKEN_OBJECT = 128,
        /// <summary>For this rule: Will trigger if any animal is seen within the rule.</summary>
        ANIMAL = 256
    }

    /// <summary>
    /// This class allows to filter detections that are of this subtype of HUMAN (see classification flags) and
    /// that appear in rules and also allows to write what class a detection is.
    /// </summary>
    [Flags]
    public enum ObjectTrackingClassificationSubtypeHuman
    {
        /// <summary>For this rule: same as <c>HUMAN</c> class.</summary>
        UNKNOWN = 0,
        /// <summary>For this rule: Will trigger if any gender was determined,
        /// will trigger for all human rules if the  gender was not yet determined,
        /// because it might be any of male/female.</summary>
        UNKNOWN_GENDER = MALE | FEMALE,
        /// <summary>Will trigger for male persons only.</summary>
        MALE = 1,
        /// <summary>Will trigger for female persons only.</summary>
        FEMALE = 2,
        /// <summary>For this rule: Will trigger if any age was determined,
        /// will trigger for all human rules if the  age was not yet determined,
        /// because it might be adult or child.</summary>
        UNKNOWN_AGE = ADULT | CHILD,
        /// <summary>Will trigger for persons that look adult (&gt; 16 years) only.</summary>
        ADULT = 4,
        /// <summary>Will trigger for persons that look like a child (&lt;= 16 years) only.</summary>
        CHILD = 8,
        /// <summary>Will trigger for persons that are considered "handicapped/have a handicap". Note that this also will trigger for persons that are pregnant.</summary>
        HANDICAPPED = 16
    }

    /// <summary>
    /// This class allows to filter detections that are of this subtype of VEHICLE (see classification) and that
    /// appear in rules and also allows to write what class a detection is. No further setting can be made
    /// to this class. Filter flags will trigger for all vehicles if set to <c>UNKNOWN_VEHICLE</c>.
    /// </summary>
    public enum ObjectTrackingClassificationSubtypeVehicle
    {
        /// <summary>For this rule: same as <c>VEHICLE</c> class and will trigger for
        /// any type of vehicle.</summary>
        UNKNOWN_VEHICLE,
        /// <summary>Will only trigger for PASSENGER_CAR and report that type.</summary>
        PASSENGER_CAR,
        /// <summary>Will only trigger for TRUCKS and report that type.</summary>
        TRUCK,
        /// <summary>Will only trigger for BUSSES and report that type.</summary>
        BUS,
        /// <summary>Will only trigger for VESELS and report that type.</summary>
        VESSEL,
        /// <summary>Will only trigger for PLANES and report that type.</summary>
        PLANE,
        /// <summary>Will only trigger for HELICOPTER and report that type.</summary>
        HELICOPTER
    }

    /// <summary>
    /// The type of the rule defines the geometry that frames the back-end's processing. This area
    /// is also what the user edits with the default Lanratra GUI, the black&amp;white. Third parties must also create
    /// rules of this type in order to describe roughly where they can. Note that this does not exist in all the
    /// previous IVTRACK modules, but it is needed for universal edge devices.
    /// </summary>
    /// <seealso cref="ObjectTrackingClassification.UNKNOWN"/>
    public enum RuleType
    {
        /// <summary>Rule is a rule that covers the whole video frame.</summary>
        FULL_FRAME,

        /// <summary>Rule is a tripwire rule.</summary>
        TRIPWIRE,

        /// <summary>Rule is a rule with an area of interest.</summary>
        AREA_OF_INTEREST,

        /// <summary>Rule is of another type.</summary>
        OTHER,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        ProcessingRegion,
        FixedLine,
        LineStrip,
        Line = TRIPWIRE,
        AOI = AREA_OF_INTEREST,
        RegionOfInterest = AREA_OF_INTEREST,
    }
}
