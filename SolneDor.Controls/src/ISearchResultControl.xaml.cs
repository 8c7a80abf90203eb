/*
 * Code-behind for the search result list: a double-click asks its ISearchResultListViewModel
 * DataContext to jump to the selected result in the archive, and does nothing for any other
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.ISearch;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ISearchResultControl.xaml
    /// </summary>
    public partial class ISearchResultControl : UserControl
    {
        public ISearchResultControl()
        {
            Resources.AddStyleResources();
            InitializeComponent();
        }

        private void ListBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var v = DataContext;

            if (v is ISearchResultListViewModel)
            {
                (v as ISearchResultListViewModel).JumpToSelectedResultInArchive();
            }
        }
    }
}
