/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content, with no
 * event handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für ISearchNew.xaml
    /// </summary>
    public partial class ISearchNew : UserControl
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ISearchNew()
        {
            InitializeComponent();
        }
    }
}
