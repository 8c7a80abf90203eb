using System.Collections.Generic;
using System.Windows.Forms;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Interface for a timeline provider that tells the controller
    /// how the timeline corrections are done (e.g. in ACC7 mode)
    /// </summary>
    public interface ArchiveRestriction
    {
        /// <summary>
        /// Filter the given ranges, e.g. correct
        /// timelines
        /// </summary>
        /// <param name="ranges">normal ranges</param>
        /// <returns>corrected ranges</returns>
        List<Range> FilterNormalRanges(List<Range> ranges);

        /// <summary>
        /// Filter the given ranges, e.g. correct
        /// timelines
        /// </summary>
        /// <param name="ranges">alarm ranges</param>
        /// <returns>corrected ranges</returns>
        List<Range> FilterAlarmRanges(List<Range> ranges);
    }

    /// <summary>
    /// Interface which defines behaviour of the DataProviderElement
    /// Gets the camera alert list recieved from videoserver and fills
    /// column information
    /// </summary>
    public interface DataProvider
    {
        /// <summary>
        /// Preperly setup the ListView, e.g. add all columns
        /// </summary>
        /// <param name="lv"></param>
        void PrepareListView(ListView lv);

        /// <summary>
        /// Preperly setup alarm ranges (e.g. orange ones
        /// in an ACC7 context. Use controller to create
        /// an orange range, e.g.
        /// TbControl.GetControl((TbControl as AccControl).getAlarmSearchTrackID(0L));
        /// </summary>
        /// <param name="ranges">list of alarm ranges</param>
        void PrepareAlarmRanges(IList<Range> ranges);

        /// <summary>
        /// depending on the time of the controller
        /// prepare and show data to user
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="time">timestamp as long</param>
        void ShowInfo(ListView lv, long time);

        /// <summary>
        /// Register the GetItem delegate. This delegate is ment
        /// to be called whenever the user clicked on a listview
        /// item. This information is needed to jump to a specific
        /// time in the archive.
        /// Note that SetTime can have three parameters as well,
        /// maybe the first item should be choosen by double clicking
        /// </summary>
        /// <param name="del">SetTime delegate</param>
        void RegisterSetTimeDelegate(System.Action<long> del);
    }
}
