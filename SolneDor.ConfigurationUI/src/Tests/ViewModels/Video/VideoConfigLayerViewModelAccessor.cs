using SolneDor.BusinessLogic;
using SolneDor.ConfigurationUI;

namespace SolneDor.ConfigurationUI.Tests.ViewModels.Video
{
  /// <summary>
  /// Class to access the protected methods of the video config layer view model
  /// </summary>
  public class VideoConfigLayerViewModelAccessor : VideoConfigLayerViewModel
  {
    /// <summary>
    /// Tests set EntityAgentProperty to control the agent that the base view model uses.
    /// </summary>
    protected override EntityAgent EntityAgent { get { return EntityAgentProperty; } }

    public EntityAgent EntityAgentProperty { get; set; }

    public void CallBeforeSave()
    {
      base.BeforeSave();
    }

    /// <summary>
    /// Does the same steps in the same order as an apply: prepare the save, then remove redundant
    /// entities.
    /// </summary>
    public void CallApply()
    {
      base.BeforeSave();
      base.DeleteRedundantEntities();
    }

    /// <summary>
    /// Always false with an empty setter, so no warning dialog can block a test run.
    /// </summary>
    protected override bool ShowWarningNonWhiteListedGenericEventTriggersAreEnabled
    {
      get
      {
        return false;
      }
      set
      {
      }
    }
  }
}
