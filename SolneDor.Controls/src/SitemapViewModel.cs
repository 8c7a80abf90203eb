/*
 * Window-positioned view model for the sitemap, owning the tree view model it displays.
 */
namespace SolneDor.Controls {
    using SolneDor.BusinessLogic;
    using SolneDor.Base;

    /// <summary>
    /// ViewModel for Sitemap.
    /// </summary>
    public class SitemapViewModel : WindowPositioningViewModel {
        public SitemapTreeViewModel TreeViewModel { get; set; }

        public SitemapViewModel() {
            // The tree is created once in the constructor and can be replaced through the public
            // setter.
            this.TreeViewModel = new SitemapTreeViewModel();
        }
    }
}
