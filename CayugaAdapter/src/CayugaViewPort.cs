/*
 * A single cell of a layout. It takes its rectangle from CayugaLayoutTemplate by layout id and
 * viewport number, and it holds one content object, which is replaced whenever content is parsed,
 * created, cleared or set from a camera. Parse is the loading path: it builds video content from a
 * camera id through the adapter it stores. CreateContent selects content by description id, and
 * SetCamera runs through CreateContent before attaching the camera. Position is fixed by the
 * template, so location changes are refused.
 */
using Ocularis;

namespace CayugaAdapter
{
    public class CayugaViewPort : ViewPort
    {
        internal enum CONTENT_TYPE
        {
            web = 0,
            video = 1,
        }

        private INVRAdapter m_parentAdapter = null;

        private CayugaLayout m_parentLayout = null;

        public int m_iRowIndex = 0;
        public int m_iColIndex = 0;

        public void Create(CayugaLayout layout)
        {
            m_parentLayout = layout;
            m_strDisplayName = "Empty ViewItem";
            m_strGuid = GuidGenerate.GetGuid();

            CayugaViewContent content = new CayugaViewContent();

            SetContent(content);
        }

        public static ContentDescription[] GetContentTypes()
        {
            ContentDescription[] contentTypes = new ContentDescription[2];

            return contentTypes;
        }

        /// <summary>
        /// iViewPort indexes the template's location array, so it must be below that layout's view
        /// count (four for the 2x2 id), or the lookup throws IndexOutOfRangeException. An unknown
        /// layout id leaves the location, guid and content untouched.
        /// </summary>
        public void Parse(INVRAdapter adapter, string layoutType, int iViewPort, string cameraId)
        {
            // The adapter is stored before ParseContent runs because BuildVideoContent passes it
            // on to resolve the camera id.
            m_parentAdapter = adapter;

            ViewLocation[] locations = CayugaLayoutTemplate.GetLocations(layoutType);
            if (locations != null)
            {
                SetLocation(locations[iViewPort]);

                // A new guid is generated on every Parse call, so parsing the same layout twice
                // gives this viewport a different identity each time.
                m_strGuid = GuidGenerate.GetGuid();

                SetGuid(m_strGuid);
                SetDisplayName("Empty Viewport");
                ParseContent("ZaldaLia.Video", cameraId);
            }
        }

        public void SetPosition(int col, int row)
        {
            m_iColIndex = col;
            m_iRowIndex = row;
        }

        /// <summary>
        /// Type ids here ("ZaldaLia.Web") differ from those in CreateContent ("ZaldaLia.Webpage");
        /// unmatched types leave the content unchanged.
        /// </summary>
        private void ParseContent(string strType, string contentID)
        {
            switch (strType)
            {
                case "ZaldaLia.Video":
                    BuildVideoContent(contentID);
                    break;
                case "ZaldaLia.Web":
                    BuildWebContent();
                    break;
            }
        }

        private void BuildVideoContent(string contentId)
        {
            CayugaViewContent content = new CayugaViewContent();
            content.BuildVideoContent(m_parentAdapter, contentId);
            SetContent(content);
        }

        private void BuildWebContent()
        {
            CayugaViewContent content = new CayugaViewContent();
            SetContent(content);
        }

        private void ClearOldContent()
        {
        }

        /// <summary>
        /// A content id that is not recognised falls back to empty video content instead of
        /// failing. The method returns whatever m_content holds after the replacement.
        /// </summary>
        public override ViewContent CreateContent(ContentDescription contentDesc)
        {
            ClearOldContent();
            switch (contentDesc.m_strGuid)
            {
                case "ZaldaLia.Video":
                    CreateVideoContent();
                    break;
                case "ZaldaLia.Webpage":
                    CreateWebContent();
                    break;
                default:
                    CreateEmptyContent();
                    break;
            }
            return m_content;
        }

        private void CreateVideoContent()
        {
            CayugaViewContent content = new CayugaViewContent();
            content.CreateNewVideoContent(this);
            SetContent(content);
        }

        private void CreateWebContent()
        {

            CayugaWebContent content = new CayugaWebContent();
            content.CreateNew(this);
            SetContent(content);
        }

        private void CreateEmptyContent()
        {
            CayugaViewContent content = new CayugaViewContent();
            SetContent(content);
        }

        /// <summary>
        /// Returning false keeps each view pinned to the rectangle taken from the template.
        /// </summary>
        public override bool CanSetLocation()
        {
            return false;
        }

        /// <summary>
        /// Replaces the current content with a fresh, empty CayugaViewContent and returns it.
        /// </summary>
        public override ViewContent ClearViewport()
        {
            CreateEmptyContent();
            return m_content;
        }

        public override bool IsHotspot()
        {
            return false;
        }

        /// <summary>
        /// Calls CreateContent with the video id so that the viewport receives a new
        /// CayugaViewContent, then adds the camera to it. The cast below depends on that video
        /// branch having installed a CayugaViewContent.
        /// </summary>
        public override ViewContent SetCamera(ICamera camera)
        {
            ContentDescription desc = new ContentDescription();
            desc.m_strDisplayName = OcularisSharedTools.Translator.Instance.Lookup("Carousel");
            desc.m_strGuid = "ZaldaLia.Video";
            desc.m_icon = CayugaLayoutParser.Properties.Resources.carousel_icon;

            CreateContent(desc);

            CayugaViewContent content = (CayugaViewContent)m_content;
            content.SetCamera(camera);
            return m_content;
        }

        protected override void SetDisplayNameImpl()
        {
            
        }

    }
}
