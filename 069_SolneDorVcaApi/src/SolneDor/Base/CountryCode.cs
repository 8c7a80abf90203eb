namespace SolneDor.Base
{
    /// <summary>
    /// Plate country reported by an LPR plugin. Members without an explicit value are numbered
    /// implicitly from UNKNOWN, so inserting or reordering a name shifts every later value; append
    /// new names after GERMANY_SEASON_OLD instead.
    /// </summary>
    public enum CountryCode
    {
        /// <summary>
        /// Negative so it can never collide with an implicitly numbered member.
        /// </summary>
        INVALID = -1,
        UNKNOWN = 0,

        HUNGARY,
        UKRAINE,
        RUSSIA,
        LITHUNIA,
        CZECH_REPUBLIC,
        LATVIA,
        AUSTRIA,
        GERMANY,
        ROMANIA,
        SLOVAKIA,
        POLAND,
        NETHERLANDS,
        FRANCE,
        TAIWAN,
        BRASILIA,
        KOREA,
        ITALY,
        CHILE,
        SLOVENIA,
        MALTA,
        SPAIN,
        SINGAPORE,
        BOSNIA_HERZEGOVINA,
        SAN_MARINO,
        SWITZERLAND,
        SWEDEN,
        BELGIUM,
        GREAT_BRITAIN,
        DENMARK,
        ANDORRA,
        CROATIA,
        SERBIA,
        GREECE,
        LUXEMBOURG,
        IRELAND,
        PORTUGAL,
        THAILAND,
        MEXICO,
        SOUTH_AFRICA,
        MACEDONIA,
        BULGARIA,
        ALBANIA,
        ICELAND,
        NEW_ZEALAND,
        QATAR,
        BELARUS,
        TURKEY,
        GEORGIA,
        COLOMBIA,
        SAUDI_ARABIA,
        OMAN,
        KUWAIT,
        BAHRAIN,
        FINLAND,
        ESTONIA,
        JORDAN,
        IRAN,
        UNITED_ARAB_EMIRATES_CD,
        UNITED_ARAB_EMIRATES_DUBAI,
        UNITED_ARAB_EMIRATES_ABU_DHABI,
        UNITED_ARAB_EMIRATES_AJMAN,
        UNITED_ARAB_EMIRATES_FUJAIRAH,
        UNITED_ARAB_EMIRATES_SHARJAH,
        UNITED_ARAB_EMIRATES_UMMAL_QUWAIN,
        UNITED_ARAB_EMIRATES_RAS_AL_KHAIMAH,
        UNITED_ARAB_EMIRATES_UNKNOWN,
        NORWAY,
        LEBANON,
        ARGENTINA,
        MONACO,
        LIECHTENSTEIN,
        KAZAKHSTAN,
        MOROCCO,
        CHINA,
        REPUBLIC_OF_KOREA,
        AUSTRIA_OLD,
        GERMANY_OLD,
        MOLDOVA,

        GERMANY_TEMP,
        GERMANY_TEST,
        GERMANY_OLDTIMER,
        GERMANY_SEASON,
        GERMANY_TEMP_OLD,
        GERMANY_TEST_OLD,
        GERMANY_OLDTIMER_OLD,
        GERMANY_SEASON_OLD,


        /// <summary>
        /// Explicit values far above the implicit range, so the list above can grow without
        /// clashing; CAN is 598, below USA.
        /// </summary>
        AUS = 399,
        USA = 599,
        CAN = 598
    }
}
