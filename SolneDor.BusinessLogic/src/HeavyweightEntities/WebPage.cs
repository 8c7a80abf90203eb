/*
 * Entity for a web page that stores its URL, empty by default. The parameterless constructor uses
 * id -1 and the name "WebPage".
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{

    public class WebPage : HeavyweightEntity
    {
        #region Public Fields

        public string URL = string.Empty;

        #endregion Public Fields

        #region Constructors

        public WebPage(long id, string name) : base(id, name, EntityType.WebPage, 112) { }

        public WebPage() : this(-1, "WebPage") { }

        #endregion Constructors

    }
}
