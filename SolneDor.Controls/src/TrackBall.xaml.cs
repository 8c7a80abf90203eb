/*
 * Code-behind for a trackball view: the constructor creates a TrackballCS with PhotoCubeViewPane
 * as its event source and gives its Transform to both models, so they share one transform.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Lanratra.Shared.UI.Extensions;
using TrackballTransformation = SolneDor.Controls.TrackballCS;

namespace SolneDor.Controls
{
  public partial class TrackBall
  {
    public TrackBall()
    {
      this.Resources.AddStyleResources();
      InitializeComponent();
      var t = new TrackballTransformation(this) { EventSource = this.PhotoCubeViewPane };
      this.FirstModel.Transform = t.Transform;
      this.SecondModel.Transform = t.Transform;
    }

    /// <summary>
    /// Y reads TranslateY divided by 100 and writes 100 times the value, so Y = 0.5 sets TranslateY
    /// to 50; X works the same on TranslateX. DataContext must be a PTZViewModel or the cast
    /// throws.
    /// </summary>
    public double Y
    {
      get
      {
        var vm = (PTZViewModel)this.DataContext;
        return vm.TranslateY / 100;
      }
      set
      {
        var vm = (PTZViewModel)this.DataContext;
        vm.TranslateY = 100 * value;
      }
    }

    public double X
    {
      get
      {
        var vm = (PTZViewModel)this.DataContext;
        return vm.TranslateX / 100;
      }
      set
      {
        var vm = (PTZViewModel)this.DataContext;
        vm.TranslateX = 100 * value;
      }
    }
  }
}
