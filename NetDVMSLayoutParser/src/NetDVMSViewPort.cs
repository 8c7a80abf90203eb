/*
 * Wraps one viewitem element of a layout XML and the content object built from it. Parse wraps an
 * existing element, and ParseContent picks a builder by the exact type attribute string; Create
 * builds a new empty element and appends it to the given parent. CreateContent, SetCamera and
 * ClearViewport replace the content. ClearOldContent first unregisters a push view from the layout
 * and removes the old iteminfo, then a content class adds a new one under m_viewNode and the type
 * attribute is rewritten. Matrix state is shared with the parent layout through m_bIsMatrix,
 * RemoveMatrixView and UpdateMatrixWindowList.
 */
using System;

using System.Xml;

using OcularisSharedTools;

using Ocularis;

namespace NetDVMSLayoutParser
{
    public class NetDVMSViewPort : ViewPort
    {
        /// <summary>
        /// The viewitem element; content objects append their iteminfo under it and read it through
        /// this internal field.
        /// </summary>
        internal XmlNode m_viewNode;

        /// <summary>
        /// Set by Parse or Create before any content is built, since the builders pass these on and
        /// CreateEmptyContent calls into the layout.
        /// </summary>
        INVRAdapter m_parentAdapter;
        NetDVMSLayout m_parentLayout;

        /// <summary>
        /// True while the content is push video; ClearOldContent uses it to unregister this view
        /// from the layout before the content is replaced.
        /// </summary>
        internal bool m_bIsMatrix=false;

        #region constructors
        /// <summary>
        /// Wraps an existing element: the id and displayname attributes must exist or the Value
        /// access throws. Layout and adapter are stored before ParseContent because the builders
        /// use them.
        /// </summary>
        internal void Parse(XmlNode item, NetDVMSLayout layout, INVRAdapter adapter)
        {
            m_parentLayout = layout;
            m_parentAdapter = adapter;

            m_viewNode = item;
            SetGuid(item.Attributes["id"].Value);
            SetDisplayName(item.Attributes["displayname"].Value);

            ParseContent();
        }

        /// <summary>
        /// Builds a fresh viewitem with a properties child, a new GUID as id, the name "Empty
        /// ViewItem", a blank shortcut and the empty type, gives it empty content, then appends it
        /// to item. The type attribute must be attached before CreateEmptyContent, which overwrites
        /// its value. The layout must already be stored because that call updates the layout's
        /// matrix window list.
        /// </summary>
        internal void Create(XmlNode item, NetDVMSLayout layout, INVRAdapter adapter)
	    {
            // New nodes come from the parent's document so they can be appended to item.
            XmlDocument parentDoc = item.OwnerDocument;
            m_viewNode = parentDoc.CreateElement("viewitem");
            m_parentLayout = layout;
            m_parentAdapter = adapter;

            m_strDisplayName = "Empty ViewItem";
            m_strGuid = Guid.NewGuid().ToString();

            XmlElement properties = parentDoc.CreateElement("properties");
            m_viewNode.AppendChild(properties);

            XmlAttribute viewGuid = parentDoc.CreateAttribute("id");
            viewGuid.Value = m_strGuid;
            m_viewNode.Attributes.Append(viewGuid);

            XmlAttribute displayName = parentDoc.CreateAttribute("displayname");
            displayName.Value = m_strDisplayName;
            m_viewNode.Attributes.Append(displayName);

            XmlAttribute shortcut = parentDoc.CreateAttribute("shortcut");
            m_viewNode.Attributes.Append(shortcut);
            XmlAttribute viewType = parentDoc.CreateAttribute("type");
            viewType.Value = "VideoOS.RemoteClient.Application.Data.Configuration.EmptyViewItem, VideoOS.RemoteClient.Application";
            m_viewNode.Attributes.Append(viewType);
            
            CreateEmptyContent();

            item.AppendChild(m_viewNode);
	    }
        /// <summary>
        /// Mirrors the inherited display name into the displayname attribute so the XML matches it.
        /// </summary>
        protected override void SetDisplayNameImpl()
        {
            m_viewNode.Attributes["displayname"].Value = m_strDisplayName;
        }
        #endregion

        /// <summary>
        /// Indexes into the array GetContentTypes returns; content_type_count is that array's
        /// length, 4. A new kind needs a member before content_type_count and a filled slot in
        /// GetContentTypes.
        /// </summary>
        internal enum CONTENT_TYPE
        {
            carousel,
            web,
            push,
            hotspot,
            content_type_count
        };

        /// <summary>
        /// Describes the four kinds a user can choose, each with a translated name, the type string
        /// CreateContent matches on, and an icon. Plain camera and empty content are not offered
        /// here; SetCamera reaches camera content through the carousel entry.
        /// </summary>
        public static ContentDescription[] GetContentTypes()
        {
            ContentDescription[] res = new ContentDescription[(int)CONTENT_TYPE.content_type_count];

            int index = (int)CONTENT_TYPE.carousel;
            res[index] = new ContentDescription();
            res[index].m_strDisplayName = Translator.Lookup("Carousel");
            // m_strGuid carries a type string, not a GUID; CreateContent switches on it and writes
            // it into the type attribute.
            res[index].m_strGuid = "VideoOS.RemoteClient.Plugin.Carrousel.CarrouselViewItem, VideoOS.RemoteClient.Plugin.Carrousel";
            res[index].m_icon = Properties.Resources.carousel_icon;

            index = (int)CONTENT_TYPE.web;
            res[index] = new ContentDescription();
            res[index].m_strDisplayName = Translator.Lookup("Web");
            res[index].m_strGuid = "VideoOS.RemoteClient.Plugin.HtmlViewItem.HtmlViewItem, VideoOS.RemoteClient.Plugin.HtmlViewItem";
            res[index].m_icon = Properties.Resources.webpage_icon;

            index = (int)CONTENT_TYPE.push;
            res[index] = new ContentDescription();
            res[index].m_strDisplayName = Translator.Lookup("Push video");
            res[index].m_strGuid = "VideoOS.RemoteClient.Plugin.Matrix.MatrixViewItem, VideoOS.RemoteClient.Plugin.Matrix";
            res[index].m_icon = Properties.Resources.pushvideo_icon;

            index = (int)CONTENT_TYPE.hotspot;
            res[index] = new ContentDescription();
            res[index].m_strDisplayName = Translator.Lookup("Hotspot");
            res[index].m_strGuid = "VideoOS.RemoteClient.Plugin.Hotspot.HotspotViewItem, VideoOS.RemoteClient.Plugin.Hotspot";
            res[index].m_icon = Properties.Resources.hotspot_icon;

            return res;
        }

        /// <summary>
        /// Picks a builder by exact match of the type attribute; a type not listed sets no content.
        /// Empty and camera items share NetDVMSViewContent.Parse, which tells them apart itself.
        /// </summary>
        private void ParseContent()
        {
            // Throws if the element has no type attribute.
            string strType = m_viewNode.Attributes["type"].Value;

            switch (strType)
            {
                case "VideoOS.RemoteClient.Application.Data.Configuration.EmptyViewItem, VideoOS.RemoteClient.Application":
                    BuildEmptyVideoContent();
                    break;
                case "VideoOS.RemoteClient.Application.Data.ContentTypes.CameraContentType.CameraViewItem, VideoOS.RemoteClient.Application":
                    BuildSimpleVideoContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.Carrousel.CarrouselViewItem, VideoOS.RemoteClient.Plugin.Carrousel":
                    BuildCarouselVideoContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.Hotspot.HotspotViewItem, VideoOS.RemoteClient.Plugin.Hotspot":
                    BuildHotspotVideoContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.HtmlViewItem.HtmlViewItem, VideoOS.RemoteClient.Plugin.HtmlViewItem":
                    BuildHtmlContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.Matrix.MatrixViewItem, VideoOS.RemoteClient.Plugin.Matrix":
                    BuildNetMatrixContent();
                    break;
            }

        }

        private void BuildEmptyVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.Parse(m_viewNode, m_parentAdapter);
            SetContent(contentObj);
        }
        private void BuildSimpleVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.Parse(m_viewNode, m_parentAdapter);
            SetContent(contentObj);
        }
        private void BuildCarouselVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.ParseCarousel(m_viewNode, m_parentAdapter);
            SetContent(contentObj);
        }
        private void BuildHotspotVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.ParseHotspot(m_viewNode, m_parentAdapter);
            SetContent(contentObj);
        }
        private void BuildHtmlContent()
        {
            NetDVMSWebContent contentObj = new NetDVMSWebContent();
            contentObj.Parse(m_viewNode);
            SetContent(contentObj);
        }
        /// <summary>
        /// A push view with SequenceID 1 makes the layout a matrix layout and hands it this view's
        /// port and password. Views with other sequence numbers only set their own content.
        /// </summary>
        private void BuildNetMatrixContent()
        {
            NetDVMSPushVideoContent contentObj = new NetDVMSPushVideoContent();
            contentObj.Parse(m_viewNode, m_parentLayout);
            SetContent(contentObj);
            if (contentObj.SequenceID == 1)
            {
                m_parentLayout.m_bIsMatrix = true;
                m_bIsMatrix = true;
                m_parentLayout.m_iMatrixPort = contentObj.m_iMatrixPort;
                m_parentLayout.m_strMatrixPassword = contentObj.m_strMatrixPassword;
            }
        }
        public override bool CanSetLocation()
        { 
            return false;
        }
        /// <summary>
        /// Dropping a camera always turns the view into a carousel, which clears the old content,
        /// and then adds the camera as its entry. Each call starts a new carousel, so a second
        /// camera replaces the first. The cast relies on the carousel branch having stored a
        /// NetDVMSViewContent through SetContent.
        /// </summary>
        public override ViewContent SetCamera(ICamera camera)
        {
            ContentDescription[] contentDescriptions = GetContentTypes();

            CreateContent(contentDescriptions[(int)CONTENT_TYPE.carousel]);
            NetDVMSViewContent viewContent = (NetDVMSViewContent)m_content;
            viewContent.SetCamera(camera);

            return m_content;
        }
        /// <summary>
        /// Drops the current content and any matrix registration, leaving an empty item with a
        /// blank iteminfo.
        /// </summary>
        public override ViewContent ClearViewport()
        {
            ClearOldContent();
            CreateEmptyContent();

            return m_content;
        }

        /// <summary>
        /// Must run before new content is created. The cast to NetDVMSPushVideoContent only holds
        /// while m_content is still the push content. Keeping the old iteminfo would leave two
        /// under the view node, since CreateEmpty and CreateNew append without checking.
        /// </summary>
        private void ClearOldContent()
        {
            if (m_bIsMatrix)
            {
                // Clean the matrix list window info that this *was* a push object
                m_parentLayout.RemoveMatrixView((NetDVMSPushVideoContent)m_content);
                m_bIsMatrix = false;
            }

            // Remove anything that may have been there
            XmlNode node = m_viewNode.SelectSingleNode("iteminfo");
            if (node != null)
                m_viewNode.RemoveChild(node);
        }
        /// <summary>
        /// Replaces the content with a new object of the kind named by contentDesc.m_strGuid, which
        /// adds a fresh iteminfo; strings not listed get empty content.
        /// </summary>
        public override ViewContent CreateContent(ContentDescription contentDesc)
        {
            ClearOldContent();

            switch (contentDesc.m_strGuid)
            {
                case "VideoOS.RemoteClient.Application.Data.ContentTypes.CameraContentType.CameraViewItem, VideoOS.RemoteClient.Application":
                    CreateSimpleVideoContent();
                    break;
                case "VideoOS.RemoteClient.Application.Data.Configuration.EmptyViewItem, VideoOS.RemoteClient.Application":
                    CreateEmptyContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.Carrousel.CarrouselViewItem, VideoOS.RemoteClient.Plugin.Carrousel":
                    CreateCarouselVideoContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.Hotspot.HotspotViewItem, VideoOS.RemoteClient.Plugin.Hotspot":
                    CreateHotspotVideoContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.HtmlViewItem.HtmlViewItem, VideoOS.RemoteClient.Plugin.HtmlViewItem":
                    CreateHtmlContent();
                    break;
                case "VideoOS.RemoteClient.Plugin.Matrix.MatrixViewItem, VideoOS.RemoteClient.Plugin.Matrix":
                    CreateNetMatrixContent();
                    break;
                default:
                    CreateEmptyContent();
                    break;
            }

            // Set after the branch so the type attribute matches the chosen description, replacing
            // whatever a Create method wrote.
            m_viewNode.Attributes["type"].Value = contentDesc.m_strGuid;

            return m_content;
        }

        /// <summary>
        /// Clears m_bIsMatrix before asking the layout to update its matrix window list, so the
        /// update sees this view as non-push.
        /// </summary>
        private void CreateEmptyContent()
        {
            m_bIsMatrix = false;
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.CreateEmpty(m_viewNode);
            SetContent(contentObj);
            m_viewNode.Attributes["type"].Value = "VideoOS.RemoteClient.Application.Data.Configuration.EmptyViewItem, VideoOS.RemoteClient.Application";

            // Handle the Matrix window info list that we *are not* a push view
            m_parentLayout.UpdateMatrixWindowList();
        }
        /// <summary>
        /// m_bIsMatrix is set before the layout update so a later ClearOldContent unregisters this
        /// view.
        /// </summary>
        private void CreateNetMatrixContent()
        {
            NetDVMSPushVideoContent contentObj = new NetDVMSPushVideoContent();
            contentObj.CreateNew(this, m_parentLayout);
            SetContent(contentObj);
            m_bIsMatrix = true;

            // Handle the Matrix window info list that we *are* a push view
            m_parentLayout.UpdateMatrixWindowList();
        }
        /// <summary>
        /// Web content creates and attaches its own iteminfo with a url attribute.
        /// </summary>
        private void CreateHtmlContent()
        {
            NetDVMSWebContent contentObj = new NetDVMSWebContent();
            contentObj.CreateNew(this);
            SetContent(contentObj);
        }
        private void CreateSimpleVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.CreateNewSimple(this);
            SetContent(contentObj);
        }
        private void CreateHotspotVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.CreateNewHotspot(this);
            SetContent(contentObj);
        }
        private void CreateCarouselVideoContent()
        {
            NetDVMSViewContent contentObj = new NetDVMSViewContent();
            contentObj.CreateNewCarousel(this);
            SetContent(contentObj);
        }

        /// <summary>
        /// Only NetDVMSViewContent can report a hotspot; web or push content, or no content, gives
        /// false.
        /// </summary>
        public override bool IsHotspot()
        {
            if (m_content != null){
                if (m_content is NetDVMSViewContent){
                    NetDVMSViewContent content = (NetDVMSViewContent)m_content;
                    return content.HotSpot;
                }else{
                    return false;
                }
            }else{
                return false;
            }
        }
        /// <summary>
        /// Returns the raw type string, e.g. the carousel type after SetCamera.
        /// </summary>
        public override string ToString()
        {
            return m_viewNode.Attributes["type"].Value;
        }
    }
}
