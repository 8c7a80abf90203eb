/*
 * Maps numeric entity IDs of video servers and video sources to manufacturer display strings, and
 * builds the ordered manufacturer list. Both lookup methods first ask the manufacturer infos,
 * which are created once into a static list. Only when no info claims the ID do they fall back to
 * hard-coded switches on the ID divided by 100. GetList merges names from the same infos with
 * hard-coded constants into a central group and an encoder group, sorts each, and joins them with
 * the SEPARATOR entry. Callers compare results against the constants, so changing a constant's
 * value changes both what the lookups return and what the list shows.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base.ManufacturerInfos;

namespace SolneDor.Base
{
    /// <summary>
    /// Holds no instance state. Every member is a constant or static, so the manufacturer info list
    /// below is shared by all callers.
    /// </summary>
    public class MANUFACTURERS
    {
        #region manufacturers add manufacturers at the end of the list to keep the order

        /// <summary>
        /// The values are display strings, not keys. Several lookup cases return the same constant,
        /// so a returned string does not identify a single ID range.
        /// </summary>
        public const string AXIS                    = "Axis";
        public const string ABUS                    = "ABUS";
        public const string ARH                     = "ARH";
        public const string BEHNKE                  = "Behnke";
        public const string JVC                     = "JVC";
        public const string MOBOTIX                 = "Mobotix";
        public const string PANASONIC               = "i-PRO/Panasonic";
        public const string SONY                    = "Sony";
        /// <summary>
        /// VCS holds the same text as BOSCH plus a leading and a trailing space, so an ordinal
        /// string comparison treats the two as different values.
        /// </summary>
        public const string VCS                     = " Bosch/VCS ";
        public const string WEBEYE                  = "WebEye";
        public const string DIGIGRAM                = "Digigram";
        public const string LANRATRA                 = "Lanratra";
        public const string LANRATRA_VERTICALS       = "Lanratra Verticals";
        public const string LANRATRA_VA              = "Lanratra Video Analytics";
        public const string LANRATRA_3RD_PARTY       = "3rd Party Interface";
        public const string ADVANTECH               = "Advantech";
        public const string ARECONT                 = "Arecont Vision";
        public const string ACTI                    = "ACTi";
        public const string CONVISION               = "Convision";
        public const string GRANDEYE                = "Grandeye";
        public const string IQINVISION              = "IQinvision";
        public const string HIKVISION               = "Hikvision"; 
        public const string LUMENERA                = "Lumenera";
        public const string DALLMEIER               = "Dallmeier";
        public const string BASLER                  = "Basler";
        public const string BOSCH                   = "Bosch/VCS";
        public const string SAMSUNG                 = "Samsung";
        public const string SANYO                   = "Sanyo";
        public const string SCHNEIDERINTERCOM       = "Schneider Intercom";
        public const string COMMEND                 = "Commend";
        public const string VIVOTEK                 = "Vivotek";
        public const string SANTEC                  = "Santec";
        public const string SENTRY360               = "Sentry360";
        public const string SIEMENS                 = "Siemens";
        public const string PCS                     = "PCS Convision"; //Bosch at ONVIF is not supported by SolneDor
        public const string PELCO                   = "Pelco";
        public const string GANZ                    = "Ganz";
        public const string ACUTVISTA               = "Acutvista";
        public const string SIQURA                  = "Siqura";
        public const string APER                    = "Aper";
        public const string UDP                     = "UDP";
        public const string IQLE                    = "IQLE";
        public const string RIVA                    = "Riva";
        public const string LG                      = "LG";
        public const string IDS                     = "IDS";
        public const string GRUNDIG                 = "Grundig";
        public const string CANON                   = "Canon";
        public const string LTV                     = "LTV";
        public const string INTERLOGIX              = "Interlogix";
        public const string AMERICANDYNAMICS        = "American Dynamics"; // (Formerly known as Intellex)
        public const string ETROVISION              = "Etrovision";
        public const string WAGO                    = "Wago";
        public const string MODBUS                  = "Modbus";
        public const string NORBAINVISTA            = "VISTA"; // Norbain joint venture with Siqura
        public const string ONVIF                   = "Onvif";
        public const string GENERICVIDEO            = "Generic Video";
        /// <summary>
        /// GetList inserts this as the divider between the central group and the encoder group.
        /// Because of the dashes and the trailing space, consumers should compare against this
        /// constant rather than retype the text.
        /// </summary>
        public const string SEPARATOR               = "-------------------------- ";
        public const string IMMERVISION             = "Immervision";
        public const string DLINK                   = "D-Link";
        public const string HONEYWELL               = "Honeywell";
        public const string AVIGILION               = "Avigilon";
        public const string FLIR                    = "Flir";
        public const string DAHUA                   = "Dahua";
        public const string STRETCH                 = "Stretch (Exar)";
        public const string NORTHERN                = "Northern";
        public const string WBOX                    = "W Box";
        public const string ALLNET                  = "ALLNET"; // OEM by Wesp
        public const string WandT                   = "W&T";
        public const string Videra                  = "Videra";
        public const string TKH                     = "TKH Security Solutions";
        public const string HANWHA                  = "Hanwha Techwin";
        public const string UNIVIEW                 = "Uniview (UNV)";
        public const string ECLIPSE                 = "Eclipse";
        public const string VANDERBILT              = "Vanderbilt";

        /// <summary>
        /// MULTICAST has exactly the same value as GENERICVIDEO, so a returned or listed string
        /// cannot tell the two apart.
        /// </summary>
        public const string MULTICAST               = "Generic Video"; //This shouldn't be a manufacturer, but device type instead.

        #endregion
        /// <summary>
        /// Resolution runs in a fixed order: manufacturer infos, then four exact IDs, then the
        /// hundreds-based type base, then the EntityType fallback. An info that claims an ID
        /// therefore overrides every hard-coded case below.
        /// </summary>
        public static string GetManufacturerByVideoServerId(long entityId)
        {
            if (HandledByManufacturerInfo(entityId, out var manufacturer))
            {
                return manufacturer;
            }
            // Check for ID range.
            switch (entityId)
            {
                // These exact matches run before the division because these small IDs would
                // otherwise reduce to a type base of 22 or 26, which no case below handles. For
                // example, 2202 returns WAGO here, while 2202 / 100 = 22 would reach the fallback.
                case 2202:
                    return WAGO;
                case 2203:
                    return WandT;
                case 2205:
                    return MODBUS;
                case 2600:
                    return LANRATRA_VERTICALS;

                    // Any other: retrieve base manufacturer
            }

            // Integer division drops the last two digits, so every ID from 200500 to 200599 shares
            // type base 2005 and gets PANASONIC. Negative IDs truncate toward zero: -200512 gives
            // -2005, which matches no case.
            var typeBase = entityId / 100;

            switch (typeBase)
            {
                // Some results belong to two type bases: CONVISION answers for 2011 and 2047, and
                // PCS for 2027 and 2048.
                case 2001:
                    return GANZ;
                case 2003:
                    return JVC;
                case 2005:
                    return PANASONIC;
                case 2006:
                    return SONY;
                case 2009:
                    return ARECONT;
                case 2010:
                    return ACTI;
                case 2011:
                    return CONVISION;
                case 2012:
                    return GRANDEYE;
                case 2013:
                    return IQINVISION;
                case 2014:
                    return LUMENERA;
                case 2015:
                    return DALLMEIER;
                case 2016:
                    return BASLER;
                case 2017:
                    return BOSCH;
                case 2018:
                    return SAMSUNG;
                case 2019:
                    return SANYO;
                case 2020:
                    return SCHNEIDERINTERCOM;
                case 2021:
                    return COMMEND;
                case 2022:
                    return SIEMENS;
                case 2024:
                    return VIVOTEK;
                case 2025:
                    return SANTEC;
                case 2026:
                    return BEHNKE;
                case 2027:
                    return PCS;
                case 2028:
                    return ACUTVISTA;
                case 2032:
                    return SIQURA;
                case 2033:
                    return APER;
                case 2034:
                    return UDP;
                case 2036:
                    return IQLE;
                case 2037:
                    return ARH;
                case 2038:
                    return RIVA;
                case 2039:
                    return LG;
                case 2040:
                    return IDS;
                case 2041:
                    return GRUNDIG;
                case 2042:
                    return CANON;
                case 2043:
                    return LTV;
                case 2044:
                    return INTERLOGIX;
                case 2045:
                    return AMERICANDYNAMICS;
                case 2046:
                    return ETROVISION;
                case 2047:
                    return CONVISION;
                case 2048:
                    return PCS;
                case 2049:
                    return NORBAINVISTA;
                case 2050:
                    return DLINK;
                case 2051:
                    return HONEYWELL;
                case 2053:
                    return SENTRY360;
                case 2054:
                    return AVIGILION;
                case 2055:
                    return FLIR;
                case 2056:
                    return DAHUA;
                case 2057:
                    return ABUS;
                case 2058:
                    return STRETCH;
                case 2059:
                    return NORTHERN;
                case 2060:
                    return WBOX;
                case 2061:
                    return ALLNET;
                case 2062:
                    return Videra;
                case 2063:
                    return TKH;
                case 2064:
                    return HANWHA;
                case 2065:
                    return UNIVIEW;
                case 2066:
                    return ECLIPSE;
                case 2067:
                    return VANDERBILT;
                case 2068:
                    return LANRATRA;
                case 2096:
                    return ONVIF;
                case 2097:
                    return GENERICVIDEO;
                // This case sits in the type base switch, so it covers IDs 220100 to 220199. The
                // exact IDs 2202, 2203 and 2205 above are matched as whole values instead.
                case 2201: 
                    //Should Answer: "Advantech", but it's not an actual Manufacturer.
                    return ADVANTECH;
                // These labels fall through to shared results: 2700, 2703, 2704 and 2706 all give
                // LANRATRA_VA, while 2701 and 2702 give LANRATRA_VERTICALS. The exact ID 2600
                // above also returns LANRATRA_VERTICALS.
                case 2700:
                case 2703:
                case 2704:
                case 2706:
                    return LANRATRA_VA;
                case 2701:
                case 2702:
                    return LANRATRA_VERTICALS;
            }

            // Any type base not listed is cast to EntityType, and its string form is returned. In
            // that case the result comes from EntityType rather than from this class's constants.
            return ((EntityType)typeBase).ToString();
        }

        /// <summary>
        /// Follows the same order as the server lookup but has no exact-ID step, and its type bases
        /// lie in the 21xx range. The tables are not offset evenly: servers use 2005 for PANASONIC
        /// and 2006 for SONY, while sources use 2106 and 2105. Adding 100 to a server case
        /// therefore does not give the source case.
        /// </summary>
        public static string GetManufacturerByVideoSourceId(long entityId)
        {
            if (HandledByManufacturerInfo(entityId, out var manufacturer))
            {
                return manufacturer;
            }

            var typeBase = entityId / 100;

            switch (typeBase)
            {
                case 2103:
                    return JVC;
                case 2105:
                    return SONY;
                case 2106:
                    return PANASONIC;
                // The literal "PTZ" is returned for type bases 2107, 2131 and 2199. It is not one
                // of the constants and never appears in GetList.
                case 2107:
                    return "PTZ";
                case 2110:
                    return ARECONT;
                case 2111:
                    return ACTI;
                case 2112:
                    return GRANDEYE;
                case 2113:
                    return IQINVISION;
                case 2114:
                    return LUMENERA;
                case 2115:
                    return DALLMEIER;
                case 2116:
                    return BASLER;
                case 2117:
                    return BOSCH;
                case 2118:
                    return SAMSUNG;
                case 2119:
                    return SANYO;
                case 2120:
                    return SCHNEIDERINTERCOM;
                case 2121:
                    return COMMEND;
                case 2122:
                    return SIEMENS;
                case 2124:
                    return VIVOTEK;
                case 2125:
                    return SANTEC;
                case 2126:
                    return BEHNKE;
                // As in the server table, CONVISION and PCS each own two type bases here: 2127 and
                // 2147 for CONVISION, 2128 and 2148 for PCS.
                case 2127:
                    return CONVISION;
                case 2128:
                    return PCS;
                case 2130:
                    return GANZ;
                case 2131:
                    return "PTZ";
                case 2132:
                    return SIQURA;
                case 2133:
                    return APER;
                case 2134:
                    return UDP;
                case 2136:
                    return IQLE;
                case 2137:
                    return ARH;
                case 2138:
                    return RIVA;
                case 2139:
                    return LG;
                case 2140:
                    return IDS;
                case 2141:
                    return GRUNDIG;
                case 2142:
                    return CANON;
                case 2143:
                    return LTV;
                case 2144:
                    return INTERLOGIX;
                case 2145:
                    return AMERICANDYNAMICS;
                case 2146:
                    return ETROVISION;
                case 2147:
                    return CONVISION;
                case 2148:
                    return PCS;
                case 2149:
                    return NORBAINVISTA;
                case 2150:
                    return DLINK;
                case 2151:
                    return HONEYWELL;
                case 2153:
                    return SENTRY360;
                case 2154:
                    return AVIGILION;
                case 2155:
                    return FLIR;
                case 2156:
                    return DAHUA;
                case 2157:
                    return ABUS;
                case 2158:
                    return STRETCH;
                case 2159:
                    return NORTHERN;
                case 2160:
                    return WBOX;
                case 2161:
                    return ALLNET;
                case 2163:
                    return TKH;
                case 2164:
                    return HANWHA;
                case 2165:
                    return UNIVIEW;
                case 2166:
                    return ECLIPSE;
                case 2167:
                    return VANDERBILT;
                case 2168:
                    return LANRATRA;
                // DIGIGRAM is resolved only for video sources; the server table has no case that
                // returns it.
                case 2194:
                    return DIGIGRAM;
                case 2196:
                    return ONVIF;
                case 2197:
                    return GENERICVIDEO;
                case 2199:
                    return "PTZ";
            }

            // Same fallback as the server lookup: unlisted type bases take their string form from
            // EntityType.
            return ((EntityType)typeBase).ToString();
        }

        /// <summary>
        /// Builds a new list on each call, so callers may modify the result without affecting later
        /// calls.
        /// </summary>
        public static List<string> GetList()
        {
            // Lets give a quick shot at this: Lets build a list of Manufacturers, sorted in a certain way.
            // 1. Centrally placed Manufacturers. They are Manufacturers, which we want to see in a certain place in the list
            // 2. Encoders and normal Manufacturers, listed after the separator.

            IComparer<string> comparer = new Comparer<string>((string1, string2) => string.Compare(string1, string2));
            // Both groups are sorted with the comparer built above, which delegates to
            // string.Compare. The order therefore follows the culture-sensitive string comparison,
            // not ordinal order.
            var centralPriorityList = new List<string>();
            var encoderPriorityList = new List<string>();

            // Those Manufacturers, describing the management like "Multicast" aren't in the community edition, but should show up at the top of the list.
            AddManufacturerInfo(centralPriorityList, encoderPriorityList);
            // These four names are added after the central names from the infos. The group is
            // sorted afterwards, so the order of adding has no effect. Nothing removes duplicates:
            // a name supplied both by an info and here appears twice.
            centralPriorityList.Add(GENERICVIDEO);
            centralPriorityList.Add(ONVIF);
            centralPriorityList.Add(LANRATRA_VERTICALS);
            centralPriorityList.Add(LANRATRA_VA);
            centralPriorityList.Sort(comparer);
            
            // Not every constant declared above is added to this group. A constant missing here
            // appears in the list only if a manufacturer info with NORMAL priority supplies the
            // same string.
            encoderPriorityList.Add(ABUS);
            encoderPriorityList.Add(ACTI);
            encoderPriorityList.Add(ACUTVISTA);
            encoderPriorityList.Add(ADVANTECH);
            encoderPriorityList.Add(ALLNET);
            encoderPriorityList.Add(AMERICANDYNAMICS);
            encoderPriorityList.Add(APER);
            encoderPriorityList.Add(ARECONT);
            encoderPriorityList.Add(ARH);
            encoderPriorityList.Add(AVIGILION);
            encoderPriorityList.Add(BASLER);
            encoderPriorityList.Add(BEHNKE);
            encoderPriorityList.Add(BOSCH);
            encoderPriorityList.Add(CANON);
            encoderPriorityList.Add(COMMEND);
            encoderPriorityList.Add(CONVISION);
            encoderPriorityList.Add(DAHUA);
            encoderPriorityList.Add(DALLMEIER);
            encoderPriorityList.Add(DIGIGRAM);
            encoderPriorityList.Add(DLINK);
            encoderPriorityList.Add(ETROVISION);
            encoderPriorityList.Add(FLIR);
            encoderPriorityList.Add(GANZ);
            encoderPriorityList.Add(GRANDEYE);
            encoderPriorityList.Add(GRUNDIG);
            encoderPriorityList.Add(HONEYWELL);
            encoderPriorityList.Add(IDS);
            encoderPriorityList.Add(INTERLOGIX);
            encoderPriorityList.Add(IQINVISION);
            encoderPriorityList.Add(IQLE);
            encoderPriorityList.Add(JVC);
            encoderPriorityList.Add(LG);
            encoderPriorityList.Add(LTV);
            encoderPriorityList.Add(LUMENERA);
            encoderPriorityList.Add(NORBAINVISTA);
            encoderPriorityList.Add(NORTHERN);
            encoderPriorityList.Add(PANASONIC);
            encoderPriorityList.Add(PCS);
            encoderPriorityList.Add(RIVA);
            encoderPriorityList.Add(SAMSUNG);
            encoderPriorityList.Add(SANTEC);
            encoderPriorityList.Add(SANYO);
            encoderPriorityList.Add(SCHNEIDERINTERCOM);
            encoderPriorityList.Add(SENTRY360);
            encoderPriorityList.Add(SIEMENS);
            encoderPriorityList.Add(SIQURA);
            encoderPriorityList.Add(SONY);
            encoderPriorityList.Add(STRETCH);
            encoderPriorityList.Add(UDP);
            encoderPriorityList.Add(VIVOTEK);
            encoderPriorityList.Add(WandT);
            encoderPriorityList.Add(TKH);
            encoderPriorityList.Add(HANWHA);
            encoderPriorityList.Add(UNIVIEW);
            encoderPriorityList.Add(ECLIPSE);
            encoderPriorityList.Add(VANDERBILT);
            encoderPriorityList.Add(WAGO);
            encoderPriorityList.Add(WBOX);
            encoderPriorityList.Add(MODBUS);
            // Sorting also places the NORMAL-priority names from the infos among the hard-coded
            // names, not after them.
            encoderPriorityList.Sort(comparer);

            // The result holds the central names, then SEPARATOR, then the encoder names. With no
            // manufacturer infos this gives 4 + 1 + 59 = 64 entries.
            var retList = new List<string>();
            retList.AddRange(centralPriorityList);
            retList.Add(SEPARATOR);
            retList.AddRange(encoderPriorityList);
            return retList;
        }

        /// <summary>
        /// Created once during type initialization, and ToList enumerates the factory result only
        /// once. The list order decides which info wins in HandledByManufacturerInfo. If Create
        /// throws, the type initializer fails, and later calls to the static methods raise
        /// TypeInitializationException.
        /// </summary>
        private static readonly List<IManufacturerInfo> ManufacturerInfos = new Factory().Create().ToList();

        /// <summary>
        /// Despite the parameter name, callers pass the full entity ID, not a type base. So each
        /// info sees values such as 200512, not 2005.
        /// </summary>
        private static bool HandledByManufacturerInfo(long type, out string manufacturer)
        {
            // Stops at the first info whose CanHandle accepts the ID. If two infos claim the same
            // ID, the one earlier in the list wins.
            foreach (var manufacturerInfo in ManufacturerInfos)
            {
                if (manufacturerInfo.CanHandle(type))
                {
                    manufacturer = manufacturerInfo.GetManufacturer();
                    return true;
                }
            }

            // With no match, the out value is an empty string, and the callers go on to their
            // switch tables.
            manufacturer = string.Empty;
            return false;
        }

        /// <summary>
        /// Sorts each info into a group by its Priority. An info whose priority is neither CENTRAL
        /// nor NORMAL still takes part in the ID lookups but adds nothing to the list.
        /// </summary>
        private static void AddManufacturerInfo(List<string> highPriorityList, List<string> normalPriorityList)
        {
            foreach (var manufacturerInfo in ManufacturerInfos)
            {
                // Each matching info calls GetManufacturer once here, so the string it returns at
                // this moment is the one that lands in the list.
                if (manufacturerInfo.Priority == Priority.CENTRAL)
                {
                    highPriorityList.Add(manufacturerInfo.GetManufacturer());
                }
                else if (manufacturerInfo.Priority == Priority.NORMAL)
                {
                    normalPriorityList.Add(manufacturerInfo.GetManufacturer());
                }
            }
        }

    }
}
