/*
 * Declares a source that fills a Windows Forms ListView, marks alarm ranges, and accepts a
 * callback taking a long time.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.ViewerCore
{
    public interface IDataProvider
    {
        void PrepareListView(ListView lv);
        void PrepareAlarmRanges(IList<Range> ranges);
        void ShowInfo(ListView lv, long time);
        void RegisterSetTimeDelegate(System.Action<long> del);
    }
}
