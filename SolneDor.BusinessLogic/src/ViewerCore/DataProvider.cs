namespace SolneDor.BusinessLogic.ViewerCore
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using SolneDor.Base;

  /// <summary>
  /// Fills the viewer list view and the alarm ranges, and shows info for a chosen time.
  /// </summary>
  public interface DataProvider
  {
    void PrepareListView(ListView lv);
    void PrepareAlarmRanges(IList<Range> ranges);

    /// <summary>
    /// Shows what applies at the given time in the list view.
    /// </summary>
    void ShowInfo(ListView lv, long time);

    /// <summary>
    /// Registers the set time delegate which is requested by setting time. 
    /// This is needed by e.g. the Timelines Viewer 
    /// to implement setting times via textfields or outside ListView area.
    /// </summary>
    /// <param name="del">The delegate.</param>
    void RegisterSetTimeDelegate(Action<long> del);

  }
}
