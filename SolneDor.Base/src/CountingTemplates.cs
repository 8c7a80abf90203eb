/*
 * Holds one counting or reporting rule as public fields and fills them from a GObject list whose
 * nineteen children are read by fixed position. A null, null-valued or non-list input yields null;
 * any other input yields a CountingTemplates, which may be only partly filled.
 */
namespace SolneDor.Base
{
    /// <summary>
    /// Contains all Information about a Counting / Reporting Rule
    /// </summary>
    public class CountingTemplates
    {
        /// <summary>
        /// Defaults mark unset values: empty strings, -1 for numbers and false for flags. They
        /// remain in place when parsing stops early.
        /// </summary>
        public string Name = string.Empty;
        public long ChannelID = -1;
        public long RuleID = -1;
        public string Period = string.Empty;
        public int Number = -1;
        public string TimeIntervall = string.Empty;
        public string RestrictionSign = string.Empty;
        public string RestrictionNumber = string.Empty;
        public string RestrictionNumberBetween = string.Empty;
        public bool Average = false;
        public int Intervall = -1;
        public string CombSign = string.Empty;
        public long Alarm = -1;
        public bool IsEnabled = false;
        public int IsReportingOrCounting = -1;
        public int ResetTime = -1;
        public int ResetInterval = -1;
        public int AlarmCondition = -1;
        public long AlarmValue = -1;

        public CountingTemplates() {}

        /// <summary>
        /// Read the object from a GObject list
        /// </summary>
        public static CountingTemplates FromGObject(GObject gobject)
        {
            if (null == gobject || gobject.IsNull || gobject.Type != GObject.TYPE.LIST) {
                return null;
            }

            CountingTemplates Result = new CountingTemplates();
            try
            {
                // The index order decides which child feeds which field, from index 0 for Name to
                // index 18 for AlarmValue, so reordering these lines or the source list shifts
                // every field after the change.
                Result.Name                   = gobject.GetChildAt(0).AsString;
                Result.ChannelID              = gobject.GetChildAt(1).AsInt8;
                Result.RuleID                 = gobject.GetChildAt(2).AsInt8;
                Result.Period                 = gobject.GetChildAt(3).AsString;
                // The int fields are narrowed from AsInt8 with a cast, and in the default
                // unchecked context an out-of-range value wraps instead of failing; for example,
                // 2147483648 becomes -2147483648.
                Result.Number                 = (int)gobject.GetChildAt(4).AsInt8;
                Result.TimeIntervall          = gobject.GetChildAt(5).AsString;
                Result.RestrictionSign        = gobject.GetChildAt(6).AsString;
                Result.RestrictionNumber      = gobject.GetChildAt(7).AsString;
                Result.RestrictionNumberBetween = gobject.GetChildAt(8).AsString;
                Result.Average                = gobject.GetChildAt(9).AsBoolean;
                Result.Intervall              = (int)gobject.GetChildAt(10).AsInt8;
                Result.CombSign               = gobject.GetChildAt(11).AsString;
                Result.Alarm                  = gobject.GetChildAt(12).AsInt8;
                Result.IsEnabled              = gobject.GetChildAt(13).AsBoolean;
                Result.IsReportingOrCounting  = (int)gobject.GetChildAt(14).AsInt8;
                Result.ResetTime              = (int)gobject.GetChildAt(15).AsInt8;
                Result.ResetInterval          = (int)gobject.GetChildAt(16).AsInt8;
                Result.AlarmCondition         = (int)gobject.GetChildAt(17).AsInt8;
                Result.AlarmValue             = gobject.GetChildAt(18).AsInt8;
            }
            catch (System.Exception) {
            }
            return Result;
        }
    }
}
