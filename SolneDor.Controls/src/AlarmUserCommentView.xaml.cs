/*
 * Code-behind for a window built on DefaultWindowBase that adds style resources to its own
 * resources before it loads its XAML.
 */
namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmUserCommentView.xaml
    /// </summary>
    public partial class AlarmUserCommentView : DefaultWindowBase
    {
        public AlarmUserCommentView()
        {
            Resources.AddStyleResources();

            this.InitializeComponent();
        }
    }
}
