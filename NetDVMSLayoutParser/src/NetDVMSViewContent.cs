/*
 * Reads and writes the iteminfo child of a layout view item for empty, single-camera, carousel and
 * hotspot content, keeping inherited settings such as quality, frame rate, aspect and dwell in
 * step with the XML. NetDVMSViewPort calls one Parse method, chosen by the view item's type, when
 * loading. It calls one CreateNew method when the user changes content. Either way m_itemNode ends
 * up pointing at an iteminfo element under the view node. Parsing copies attributes into the
 * inherited fields, and SetAttributes copies them back whenever UpdateSettings runs, rebuilding
 * carousel-item children from the carousel list.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using OcularisSharedTools;
using Ocularis;

namespace NetDVMSLayoutParser
{
    public class NetDVMSViewContent : VideoContent
    {
        /// <summary>
        /// The iteminfo element this content reads and writes; nearly every method dereferences it,
        /// so a Parse or Create method must have set it first.
        /// </summary>
        protected XmlNode m_itemNode;
        /// <summary>
        /// Chosen by the Parse or Create method used: m_bIsEmpty makes SetAttributes and
        /// GetConfigControl return early, and m_bIsCarousel adds the carousel write-back and the
        /// carousel editor.
        /// </summary>
        bool m_bIsCarousel = false;
        bool m_bIsEmpty = false;

        #region parsing
        /// <summary>
        /// Copies the four common attributes into inherited fields. A missing attribute leaves its
        /// field as it was. An unparsable one falls back to quality 100, frame rate 0 or
        /// keep-aspect true. The quality-when-maximized flag becomes false, because bool.TryParse
        /// outputs false on failure. Any exception, such as from a null m_itemNode, ends the method
        /// without rethrowing.
        /// </summary>
        protected void ParseStdInfo()
        {
            try
            {
                if (m_itemNode.Attributes["imagequality"] != null)
                {
                    // For example imagequality="75" gives 75, while "high" or an empty value gives
                    // 100.
                    if (int.TryParse(m_itemNode.Attributes["imagequality"].Value, out m_iQuality))
                    {
                        //ok
                    }
                    else
                    {
                        //some crappy value or not set
                        m_iQuality = 100;
                    }
                }
                if (m_itemNode.Attributes["framerate"] != null)
                {
                    if (int.TryParse(m_itemNode.Attributes["framerate"].Value, out m_iFrameRate))
                    {
                        //ok
                    }
                    else
                    {
                        m_iFrameRate = 0;
                    }
                }
                if (m_itemNode.Attributes["maintainimageaspectratio"] != null)
                {
                    if (bool.TryParse(m_itemNode.Attributes["maintainimageaspectratio"].Value, out m_bKeepAspect))
                    {
                        //ok
                    }
                    else
                    {
                        m_bKeepAspect = true;
                    }
                }
                if (m_itemNode.Attributes["keepimagequalitywhenmaximized"] != null)
                {
                    bool.TryParse(m_itemNode.Attributes["keepimagequalitywhenmaximized"].Value, out m_bKeepQuality);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Loads an empty or single-camera item. The type string marks empty items, and an empty
        /// item lacking iteminfo gets a fresh one from CreateEmpty so the attribute reads below
        /// have a node. A cameraid attribute becomes one carousel entry with zero dwell, using the
        /// camera the adapter returns for that id.
        /// </summary>
        internal void Parse(XmlNode viewItem, INVRAdapter adapter)
        {

            try
            {
                if (viewItem.Attributes["type"] != null)
                {
                    // Exact match only, including the assembly name after the comma; any other
                    // string leaves m_bIsEmpty false.
                    if (viewItem.Attributes["type"].Value == "VideoOS.RemoteClient.Application.Data.Configuration.EmptyViewItem, VideoOS.RemoteClient.Application")
                        m_bIsEmpty = true;
                }
                m_itemNode = viewItem.SelectSingleNode("iteminfo");
                // For a non-empty item without iteminfo, m_itemNode stays null and the cameraid
                // check below throws into the outer catch, so no entry is added.
                if (m_itemNode == null)
                {
                    if (m_bIsEmpty)
                    {
                        CreateEmpty(viewItem);
                    }
                }
                //stuff that applies to all
                ParseStdInfo();

                //check for simple video
                if (m_itemNode.Attributes["cameraid"] != null)
                {
                    CarouselEntry item = new CarouselEntry();
                    // Added through the inherited AddCarouselEntry, whereas ParseCarousel appends
                    // straight to m_carousel.
                    item.Create(adapter.GetCameraById(m_itemNode.Attributes["cameraid"].Value), TimeSpan.Zero, -1);
                    AddCarouselEntry(item);

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Loads a carousel. The interval attribute sets the default dwell in whole seconds, or 10
        /// when absent. Each carousel-item child becomes an entry built from its device-id and
        /// show-time and is appended to m_carousel in document order. A non-numeric interval or
        /// show-time, or a carousel-item lacking either child, throws into the catch: entries read
        /// before it are kept and the rest are dropped.
        /// </summary>
        internal void ParseCarousel(XmlNode viewItem, INVRAdapter adapter)
        {
            try
            {
                m_bIsCarousel = true;
                m_itemNode = viewItem.SelectSingleNode("iteminfo");
                //stuff that applies to all
                ParseStdInfo();

                //originally set value for a carousel
                m_defaultDwell = TimeSpan.FromSeconds(10);

                //check for carousel equipment
                if (m_itemNode.Attributes["interval"] != null)
                {
                    m_defaultDwell = TimeSpan.FromSeconds(int.Parse(m_itemNode.Attributes["interval"].Value));
                }
                XmlNodeList nodes = m_itemNode.SelectNodes("carousel-item");

                foreach (XmlNode node in nodes)
                {
                    CarouselEntry item = new CarouselEntry();
                    int iNum = 0;
                    string strSeconds = node.SelectSingleNode("show-time").InnerText;

                    // An empty show-time means zero seconds, e.g. an empty element gives
                    // TimeSpan.Zero and "8" gives 8 seconds; SetCarouselValues writes zero dwell
                    // as an empty element.
                    if (strSeconds.Length > 0)
                        iNum = int.Parse(strSeconds);
                    item.Create(adapter.GetCameraById(node.SelectSingleNode("device-id").InnerText), TimeSpan.FromSeconds(iNum), -1);
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(entry_PropertyChanged);

                    m_carousel.Add(item);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Loads a hotspot: only the common attributes are read, and no cameras come from the XML.
        /// </summary>
        internal void ParseHotspot(XmlNode viewItem, INVRAdapter adapter)
        {
            try
            {
                m_bIsHotspot = true;
                m_itemNode = viewItem.SelectSingleNode("iteminfo");
                ParseStdInfo();
            }
            catch (Exception)
            {

            }
        }
        #endregion

        /// <summary>
        /// Builds a new iteminfo element whose four common attributes are empty, appends it under
        /// viewNode and makes it m_itemNode. It does not remove an existing iteminfo;
        /// NetDVMSViewPort removes the old one before using the Create paths.
        /// </summary>
        internal void CreateEmpty(XmlNode viewNode)
        {
            m_bIsEmpty = true;

            // Nodes must be created by the view node's own document to be appended to it.
            XmlDocument doc = viewNode.OwnerDocument;

            XmlElement itemNode = doc.CreateElement("iteminfo");
            itemNode.Attributes.Append(doc.CreateAttribute("imagequality"));
            itemNode.Attributes.Append(doc.CreateAttribute("framerate"));
            itemNode.Attributes.Append(doc.CreateAttribute("maintainimageaspectratio"));
            itemNode.Attributes.Append(doc.CreateAttribute("keepimagequalitywhenmaximized"));

            viewNode.AppendChild(itemNode);

            m_itemNode = itemNode;
        }

        /// <summary>
        /// Starts from an empty iteminfo, then clears m_bIsEmpty so SetAttributes writes the
        /// current field values instead of returning early.
        /// </summary>
        internal void CreateNewHotspot(NetDVMSViewPort netDVMSViewPort)
        {
            CreateEmpty(netDVMSViewPort.m_viewNode);
            m_bIsEmpty = false;
            m_bIsHotspot = true;
            m_bIsCarousel = false;
            m_bKeepQuality = false;

            SetAttributes();
        }
        internal void CreateNewSimple(NetDVMSViewPort netDVMSViewPort)
        {
            CreateEmpty(netDVMSViewPort.m_viewNode);
            m_bIsEmpty = false;
            m_bIsHotspot = false;
            m_bIsCarousel = false;
            m_bKeepQuality = false;

            // XmlAttributeCollection.Append replaces a same-named attribute, so these leave one
            // empty attribute of each name for SetAttributes to fill.
            m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("imagequality"));
            m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("framerate"));
            m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("maintainimageaspectratio"));
            m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("keepimagequalitywhenmaximized"));

            SetAttributes();
        }
        internal void CreateNewCarousel(NetDVMSViewPort netDVMSViewPort)
        {
            CreateEmpty(netDVMSViewPort.m_viewNode);
            m_bIsEmpty = false;
            m_bIsHotspot = false;
            m_bIsCarousel = true;
            m_bKeepQuality = false;

            // SetCarouselValues writes interval without a null check, so the attribute must exist
            // before SetAttributes runs.
            m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("interval"));

            SetAttributes();
        }

        /// <summary>
        /// Pushes the current inherited settings back into the XML.
        /// </summary>
        protected override void UpdateSettings()
        {
            SetAttributes();
        }
        /// <summary>
        /// Empty items keep their blank attributes. For other items, any missing common attribute
        /// is added and then all four are overwritten from the fields. Booleans are written as
        /// "True" or "False", which bool.TryParse in ParseStdInfo reads back.
        /// </summary>
        private void SetAttributes()
        {
            if (m_bIsEmpty)
                return;
            if (m_itemNode.Attributes["imagequality"] == null)
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("imagequality"));
            if (m_itemNode.Attributes["framerate"] == null)
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("framerate"));
            if (m_itemNode.Attributes["maintainimageaspectratio"] == null)
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("maintainimageaspectratio"));
            if (m_itemNode.Attributes["keepimagequalitywhenmaximized"] == null)
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("keepimagequalitywhenmaximized"));

            m_itemNode.Attributes["imagequality"].Value = m_iQuality.ToString();
            m_itemNode.Attributes["framerate"].Value = m_iFrameRate.ToString();
            m_itemNode.Attributes["maintainimageaspectratio"].Value = m_bKeepAspect.ToString();
            m_itemNode.Attributes["keepimagequalitywhenmaximized"].Value = m_bKeepQuality.ToString();

            if (m_bIsCarousel)
                SetCarouselValues();
        }
        /// <summary>
        /// Writes the default dwell as whole seconds, e.g. 12.7 s becomes "12". It then replaces
        /// every carousel-item child with a fresh one per entry in m_carousel, in list order.
        /// </summary>
        private void SetCarouselValues()
        {
            m_itemNode.Attributes["interval"].Value = Math.Floor(m_defaultDwell.TotalSeconds).ToString();

            //first remove all carousel nodes
            XmlNodeList nodes = m_itemNode.SelectNodes("carousel-item");
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                m_itemNode.RemoveChild(nodes[i]);
            }

            foreach (CarouselEntry entry in m_carousel)
            {
                // Entries without a camera are left out of the XML, so they are not there on the
                // next load.
                if (entry.Camera != null)
                {
                    XmlNode carouselItem = m_itemNode.OwnerDocument.CreateElement("carousel-item");
                    XmlNode showTime = m_itemNode.OwnerDocument.CreateElement("show-time");

                    XmlNode deviceId = m_itemNode.OwnerDocument.CreateElement("device-id");

                    {
                        TimeSpan t = entry.Dwell;
                        // Zero dwell leaves show-time empty, which ParseCarousel reads back as 0;
                        // a 5 s dwell writes "5".
                        if (t.TotalSeconds != 0)
                            showTime.AppendChild(showTime.OwnerDocument.CreateTextNode(entry.Dwell.TotalSeconds.ToString()));
                    }
                    carouselItem.AppendChild(showTime);

                    // device-id holds the camera's GetID value, the same id ParseCarousel later
                    // passes to GetCameraById.
                    deviceId.AppendChild(m_itemNode.OwnerDocument.CreateTextNode(entry.Camera.GetID()));
                    carouselItem.AppendChild(deviceId);

                    m_itemNode.AppendChild(carouselItem);
                }
            }
        }




        /// <summary>
        /// Empty items get no editor (null). Carousels get the carousel editor, with its carousel
        /// controls hidden when exactly one entry exists. Everything else gets the plain video
        /// editor. Each editor reaches this object through its m_content field.
        /// </summary>
        public override Control GetConfigControl()
        {
            if (m_bIsEmpty)
                return null;
            if (m_bIsCarousel)
            {
                NetDVMSCarouselContentControl carouselControl = new NetDVMSCarouselContentControl();
                if (m_carousel.Count == 1)
                    carouselControl.HideCarouselControls();
                carouselControl.m_content = this;
                return carouselControl;
            }
            NetDVMSVideoContentControl control = new NetDVMSVideoContentControl();
            control.m_content = this;
            return control;
        }

        /// <summary>
        /// Adds the camera as a zero-dwell entry and records its id in a cameraid attribute,
        /// creating the attribute if needed. m_itemNode must already exist, as it does after a
        /// CreateNew call.
        /// </summary>
        internal void SetCamera(ICamera camera)
        {
            CarouselEntry item = new CarouselEntry();
            item.Create(camera, TimeSpan.Zero, -1);
            AddCarouselEntry(item);
            if (m_itemNode.Attributes["cameraid"] == null)
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("cameraid"));
            m_itemNode.Attributes["cameraid"].Value = camera.GetID();
        }
    }
}
