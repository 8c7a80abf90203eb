/*
 * Only loads its XAML through InitializeComponent, with no further logic.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SolneDor.Controls
{
    public partial class LprModeResultView
    {

        public LprModeResultView()
        {
            InitializeComponent(); 
        }       
    }
}
