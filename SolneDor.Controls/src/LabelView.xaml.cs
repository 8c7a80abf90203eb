/*
 * Code-behind for a WPF user control that only loads its markup.
 */
using System.Windows.Controls;

namespace SolneDor.Controls
{
	public partial class LabelView : UserControl
	{
		public LabelView()
		{
			InitializeComponent();
		}
	}
}
