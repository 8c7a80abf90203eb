/*
 * A user control that only loads its XAML and then registers with ColorUpdater; unlike the query
 * panels, it registers after InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;


namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für TimeFromTillView.xaml
    /// </summary>
    public partial class TimeFromTillView : UserControl
    {

        #region Konstruktor
        public TimeFromTillView()
        {

            InitializeComponent();
            ColorUpdater.RegisterUpdate(this);


        }

        #endregion
    }


}
