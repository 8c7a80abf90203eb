using System.Drawing;

namespace Ocularis
{
    /// <summary>
    /// One pane of a layout: where it sits and what it shows.
    /// </summary>
    public abstract class ViewPort
    {
        protected string m_strGuid = "";
        protected string m_strDisplayName = "";
        protected ViewContent m_content;
        private ViewLocation m_location;

        public string GetID()
        {
            return m_strGuid;
        }

        protected void SetGuid(string strGuid)
        {
            m_strGuid = strGuid;
        }

        protected void SetDisplayName(string strName)
        {
            m_strDisplayName = strName;
            SetDisplayNameImpl();
        }

        /// <summary>
        /// Writes m_strDisplayName into the adapter's own storage of the viewport.
        /// </summary>
        protected abstract void SetDisplayNameImpl();

        public ViewContent GetContent()
        {
            return m_content;
        }

        protected void SetContent(ViewContent content)
        {
            m_content = content;
        }

        public ViewLocation GetLocation()
        {
            return m_location;
        }

        public void SetLocation(ViewLocation location)
        {
            m_location = location;
        }

        /// <summary>
        /// Whether a user may move the pane; the adapter still places it from its template.
        /// </summary>
        public abstract bool CanSetLocation();
        public abstract ViewContent SetCamera(ICamera camera);
        public abstract ViewContent ClearViewport();
        public abstract ViewContent CreateContent(ContentDescription contentDesc);
        public abstract bool IsHotspot();
    }

    /// <summary>
    /// A pane's rectangle as fractions of the layout, from (RelX, RelY) to (RelX2, RelY2).
    /// </summary>
    public class ViewLocation
    {
        public ViewLocation(float relX, float relY, float relX2, float relY2)
        {
            RelX = relX;
            RelY = relY;
            RelX2 = relX2;
            RelY2 = relY2;
        }

        public float RelX { get; private set; }
        public float RelY { get; private set; }
        public float RelX2 { get; private set; }
        public float RelY2 { get; private set; }
    }

    /// <summary>
    /// A kind of pane content an adapter offers: its type id, name and icon.
    /// </summary>
    public class ContentDescription
    {
        public string m_strGuid;
        public string m_strDisplayName;
        public Icon m_icon;
    }
}
