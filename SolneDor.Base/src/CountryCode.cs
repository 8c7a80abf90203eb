/*
 * Enumerates country and region codes as fixed integers, with INVALID at -1 and UNKNOWN at 0 as
 * the non-country values.
 */
namespace SolneDor.Base
{
    /// <summary>
    /// The enum is backed by int, so casting any other int, such as 100, yields an unnamed
    /// CountryCode rather than an error.
    /// </summary>
    public enum CountryCode
    {
        /// <summary>
        /// INVALID is -1, so default(CountryCode), which is 0, reads as UNKNOWN rather than
        /// INVALID.
        /// </summary>
        INVALID = -1,

        UNKNOWN = 0,
        HUNGARY = 1,
        UKRAINE = 2,
        RUSSIA = 3,
        LITHUNIA = 4,
        CZECH_REPUBLIC = 5,
        LATVIA = 6,
        AUSTRIA = 7,
        GERMANY = 8,
        ROMANIA = 9,
        SLOVAKIA = 10,
        POLAND = 11,
        NETHERLANDS = 12,
        FRANCE = 13,
        TAIWAN = 14,
        BRASILIA = 15,
        KOREA = 16,
        ITALY = 17,
        CHILE = 18,
        SLOVENIA = 19,
        MALTA = 20,
        SPAIN = 21,
        SINGAPORE = 22,
        BOSNIA_HERZEGOVINA = 23,
        SAN_MARINO = 24,
        SWITZERLAND = 25,
        SWEDEN = 26,
        BELGIUM = 27,
        GREAT_BRITAIN = 28,
        DENMARK = 29,
        ANDORRA = 30,
        CROATIA = 31,
        SERBIA = 32,
        GREECE = 33,
        LUXEMBOURG = 34,
        IRELAND = 35,
        PORTUGAL = 36,
        THAILAND = 37,
        MEXICO = 38,
        SOUTH_AFRICA = 39,
        MACEDONIA = 40,
        BULGARIA = 41,
        ALBANIA = 42,
        ICELAND = 43,
        NEW_ZEALAND = 44,
        QATAR = 45,
        BELARUS = 46,
        TURKEY = 47,
        GEORGIA = 48,
        COLOMBIA = 49,
        SAUDI_ARABIA = 50,
        OMAN = 51,
        KUWAIT = 52,
        BAHRAIN = 53,
        FINLAND = 54,
        ESTONIA = 55,
        JORDAN = 56,
        IRAN = 57,
        /// <summary>
        /// The United Arab Emirates take nine consecutive codes, 58 through 66: one for each listed
        /// emirate, plus CD and UNKNOWN.
        /// </summary>
        UNITED_ARAB_EMIRATES_CD = 58,
        UNITED_ARAB_EMIRATES_DUBAI = 59,
        UNITED_ARAB_EMIRATES_ABU_DHABI = 60,
        UNITED_ARAB_EMIRATES_AJMAN = 61,
        UNITED_ARAB_EMIRATES_FUJAIRAH = 62,
        UNITED_ARAB_EMIRATES_SHARJAH = 63,
        UNITED_ARAB_EMIRATES_UMMAL_QUWAIN = 64,
        UNITED_ARAB_EMIRATES_RAS_AL_KHAIMAH = 65,
        UNITED_ARAB_EMIRATES_UNKNOWN = 66,
        NORWAY = 67,
        LEBANON = 68,
        ARGENTINA = 69,
        MONACO = 70,
        LIECHTENSTEIN = 71,
        KAZAKHSTAN = 72,
        MOROCCO = 73,
        CHINA = 74,
        REPUBLIC_OF_KOREA = 75,
        /// <summary>
        /// Codes 76 to 86 add Austria and Germany variants alongside the base AUSTRIA and GERMANY
        /// values.
        /// </summary>
        AUSTRIA_OLD = 76,
        GERMANY_OLD = 77,
        MOLDOVA = 78,
        GERMANY_TEMP = 79,
        GERMANY_TEST = 80,
        GERMANY_OLDTIMER = 81,
        GERMANY_SEASON = 82,
        GERMANY_TEMP_OLD = 83,
        GERMANY_TEST_OLD = 84,
        GERMANY_OLDTIMER_OLD = 85,
        GERMANY_SEASON_OLD = 86,

        /// <summary>
        /// AUS, USA and CAN lie outside the dense 0 to 86 range, and CAN at 598 sits below USA at
        /// 599, so numeric order does not follow declaration order.
        /// </summary>
        AUS = 399,

        USA = 599,
        CAN = 598
    }
}
