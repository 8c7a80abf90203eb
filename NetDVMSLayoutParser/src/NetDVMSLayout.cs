/*
 * Loads, creates and describes one view layout backed by an XML "view" element. Parse stores the
 * adapter and group, then ParseLayout reads the element's attributes and ReadViews builds one
 * viewport per viewitem from the template locations of the layout type. UpdateMatrixWindowList
 * then indexes the push-video windows by SequenceID. Create instead builds a fresh element and its
 * viewports from a template. The viewport collection, m_viewNode and m_matrixViews are shared
 * state that GetAugaString, RemoveMatrixView and the matrix setters read or change later.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Text;
using Ocularis;
using System.Diagnostics;


namespace NetDVMSLayoutParser
{
    public class NetDVMSLayout : Ocularis.Layout
    {

        internal ISoapHandler m_soapHandler;
        internal INVRAdapter m_parentAdapter;
        internal NetDVMSLayoutGroup m_parentGroup;
        /// <summary>
        /// Replaced by a new instance for each matrix viewport that ReadViews meets, so only the
        /// last one parsed is kept.
        /// </summary>
        NetDVMSMatrixEventSource m_netmatrixEventSource;
        internal XmlNode m_viewNode;
        internal int m_iNextPushID;

        /// <summary>
        /// In this class it is only ever cleared, when UpdateMatrixWindowList finds no push-video
        /// windows.
        /// </summary>
        internal bool m_bIsMatrix;
        internal int m_iMatrixPort = 5000;
        internal string m_strMatrixPassword = "1234";
        
        /// <summary>
        /// Template GUID handed to NetDVMSLayoutTemplate.GetLocations to get the viewport
        /// rectangles.
        /// </summary>
        private string m_strLayoutType = "";
        private string m_strShortCut = "";

        //keep track of matrix windows
        private Dictionary<int, NetDVMSPushVideoContent> m_matrixViews =
            new Dictionary<int,NetDVMSPushVideoContent>();

        /// <summary>
        /// Always stores the port on the layout. Unless iCallerId is 1, it also pushes the port to
        /// the matrix window keyed by SequenceID 1, so that window needs to be in m_matrixViews.
        /// </summary>
        internal void SetMatrixPort(int iPort, int iCallerId)
        {
            this.m_iMatrixPort = iPort;
            if (iCallerId != 1)
            {
                this.m_matrixViews[1].MatrixPort = iPort; 
            }

        }


        public int GetMatrixPort()
        {
            return this.m_iMatrixPort;
        }

        protected override void LoadViewports()
        {}



        /// <summary>
        /// Same pattern as SetMatrixPort: the layout field is always set, and the window keyed 1 is
        /// updated unless iCallerId is 1.
        /// </summary>
        internal void SetMatrixPass(string strPass, int iCallerId)
        {
            this.m_strMatrixPassword = strPass;
            if (iCallerId != 1)
            {
                this.m_matrixViews[1].MatrixPassword = strPass;
            }
        }

        public string GetMatrixPass()
        {
            return this.m_strMatrixPassword;
        }

        /// <summary>
        /// True once UpdateMatrixWindowList or RemoveMatrixView has left at least one push-video
        /// window in the dictionary.
        /// </summary>
        public bool IsNetMatrix()
        {
            return !(this.m_matrixViews.Count == 0);
        }

        internal bool Parse(XmlNode layoutNode, XmlNamespaceManager nsMgr,
            NetDVMSLayoutGroup parentGroup, INVRAdapter adapter)
        {
			try
			{
                // These are set before parsing because ReadViews hands m_parentAdapter to every
                // viewport it builds.
                this.m_parentAdapter = adapter;
			    this.m_parentGroup = parentGroup;
			    
				// ParseLayout catches its own errors and returns false, and that result is
				// passed on, so a failed parse makes this method return false.
				if (!ParseLayout(layoutNode))
				{
					return false;
				}
                //Okay, now that we've done that, lets count our matrix windows here.
                UpdateMatrixWindowList();
				// Any exception from UpdateMatrixWindowList, such as a duplicate SequenceID, lands
				// in the catch below and makes the result false.
				return true;
			}
			catch (Exception)
			{
				return false;
			}
        }


        /// <summary>
        /// this goes through the list of views and creates a dictionary of all the 
        /// matrix windows.
        /// </summary>
        internal int UpdateMatrixWindowList()
        {
            //there's no point in keeping the windows that we've recorded 
            //because we don't know what camera was placed in them yet, so just 
            //count them.
            this.m_matrixViews.Clear();
            int iQty = 0;
            foreach (NetDVMSViewPort viewport in this.Viewports())
            {
                if (viewport.GetContent() is NetDVMSPushVideoContent)
                {
                    NetDVMSPushVideoContent window = (NetDVMSPushVideoContent)viewport.GetContent();
                    // Dictionary.Add throws if two windows share a SequenceID.
                    this.m_matrixViews.Add(window.SequenceID, window);
                    iQty++;
                }
            }
            // With zero windows the layout is marked as not a matrix. With one or more windows the
            // flag is left as it was.
            if (iQty == 0)
            {
                this.m_bIsMatrix = false;
            }
            return iQty;
        }

        /// <summary>
        /// non-viewgroup layout files, i.e. .dvmsv file.
        /// </summary>
        private bool ParseLayout(XmlNode layoutNode)
        {
            try
            {
                // Set first because ReadViews selects viewitems from this node.
                this.m_viewNode = layoutNode;
                // If any of these four attributes is absent, the indexer yields null, the .Value
                // access throws, and the method returns false.
                this.m_strDisplayName = layoutNode.Attributes["displayname"].Value;
                //layout in view
                this.m_strGuid = layoutNode.Attributes["id"].Value;
                this.m_strShortCut = layoutNode.Attributes["shortcut"].Value;
                m_strLayoutType = layoutNode.Attributes["viewlayouttype"].Value;
                this.ReadViews();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Builds a new layout rather than reading one. It gets a fresh GUID and one viewport for
        /// each location in the template, in template order.
        /// </summary>
        internal void Create(INVRAdapter adapter, NetDVMSLayoutGroup netDVMSLayoutGroup, 
            LayoutDescription desc, string strName)
        {
            //setup variable
            m_parentGroup =netDVMSLayoutGroup;
            this.m_parentAdapter = adapter;
            this.m_strDisplayName = strName;
            //layout of wall
            this.m_strLayoutType = desc.m_strGuid; //should have been initialized with .dvmslt template
            this.m_strGuid = Guid.NewGuid().ToString();

            //okay, create xml nodes
            XmlDocument doc = netDVMSLayoutGroup.GetViewGroupNode().OwnerDocument;
            // Created from the group's own document so the element and its attributes belong to
            // the same XmlDocument.
            m_viewNode = doc.CreateElement("view");
            {
                AddAttrib("id", m_strGuid);
                AddAttrib("displayname", m_strDisplayName);
                AddAttrib("shortcut", "");
                AddAttrib("viewlayouttype", desc.m_strGuid);

                XmlElement viewitems = doc.CreateElement("viewitems");
                ViewLocation[] list = NetDVMSLayoutTemplate.GetLocations(m_strLayoutType);

                foreach (ViewLocation loc in list)
                {
                    NetDVMSViewPort vp = new NetDVMSViewPort();
                    // Each viewport builds its own item under viewitems before viewitems is
                    // attached to the view.
                    vp.Create(viewitems, this, m_parentAdapter);
                    vp.SetLocation(loc);
                    m_viewports.Add(vp.GetID(), vp);
                }

                m_viewNode.AppendChild(viewitems);
                
                {
                    XmlElement props = doc.CreateElement("properties");
                    m_viewNode.AppendChild(props);
                }
                
            }
        }

        /// <summary>
        /// Needs m_viewNode to be set already, since the attribute is created from its owner
        /// document.
        /// </summary>
        private void AddAttrib(string name, string value)
        {
            XmlAttribute attrib = m_viewNode.OwnerDocument.CreateAttribute(name);
            attrib.Value = value;
            m_viewNode.Attributes.Append(attrib);
        }



        /// <summary>
        /// Pairs each viewitem, in document order, with the template location at the same index.
        /// For an unknown layout type it logs a warning and adds no viewports.
        /// </summary>
        public void ReadViews()
        {

            ViewLocation[] list = NetDVMSLayoutTemplate.GetLocations(m_strLayoutType);
            if (list == null)
            {
                Trace.TraceWarning("unknown layout type : " + m_strLayoutType);
                return;
            }

            //now grab the video inputs that are assigned to them
            int count = 0;
            foreach (XmlNode node in this.m_viewNode.SelectNodes("./viewitems/viewitem"))
            {
                NetDVMSViewPort vp = new NetDVMSViewPort();
                vp.SetLocation(list[count]);
                vp.Parse(node, this, this.m_parentAdapter);
                m_viewports.Add(vp.GetID(), vp);
                // Matrix viewports also feed an event source, which overwrites any earlier one.
                if (vp.m_bIsMatrix)
                {
                    this.m_netmatrixEventSource = new NetDVMSMatrixEventSource();
                    this.m_netmatrixEventSource.Parse(vp);
                }
                count++;
            }
        }


        public override void SetDisplayNameImpl()
        {
            // Writes the in-memory name back to the XML so the element and the object stay in
            // step.
            this.m_viewNode.Attributes["displayname"].Value = this.m_strDisplayName;
        }

        /// <summary>
        /// Removes a window and closes the gap in the numbering. For example, with IDs 1,2,3,4,
        /// removing 2 turns 3 into 2 and 4 into 3, leaving 1,2,3.
        /// </summary>
        internal void RemoveMatrixView(NetDVMSPushVideoContent matrixWindow)
        {
            this.m_matrixViews.Remove(matrixWindow.SequenceID);
            int iSequenceId = matrixWindow.SequenceID;
            // The dictionary is rebuilt because the keys change with each renumbered SequenceID.
            List<NetDVMSPushVideoContent> remaining = new List<NetDVMSPushVideoContent>(this.m_matrixViews.Values);
            this.m_matrixViews.Clear();
            foreach (NetDVMSPushVideoContent matrixView in remaining)
            {
                if (matrixView.SequenceID > iSequenceId)
                {
                    matrixView.SequenceID -= 1;
                }
                this.m_matrixViews.Add(matrixView.SequenceID, matrixView);
            }   
        }

        public override void Activate()
        {
            // Adapters that do not handle net matrices make activation a no-op.
            if (!(this.m_parentAdapter is INetMatrixHandler))
            {
                return;
            }
            INetMatrixHandler matrixHandler = (INetMatrixHandler)this.m_parentAdapter;
            matrixHandler.ActivateView(this);
        }

        public override IEnumerable<ICamera> Cameras()
        {
            return this.m_parentAdapter.Cameras();
        }

        /// <summary>
        /// Emits one block of text lines per viewport, in Viewports() order. Each line is tagged
        /// with the running index count.
        /// </summary>
        public override string GetAugaString()
        {
            StringBuilder sb = new StringBuilder();
            Queue<int> sequence = new Queue<int>();
            int count = 0;
            foreach (ViewPort view in this.Viewports())
            {
                ViewLocation loc = view.GetLocation();
                ViewContent content = view.GetContent();
                VideoContent vc = content as VideoContent;
                if (vc != null)
                {

                    if (vc.HotSpot)
                    { 
                        // Coordinates are printed to three decimals, so a RelX of 0.5 appears as
                        // 0.500.
                        sb.AppendFormat("hotspot: {0}, {1:0.000}, {2:0.000}, {3:0.000}, {4:0.000}" + "\r\n", count,loc.RelX, loc.RelY,
                            loc.RelX2, loc.RelY2); 
                    }
                    else
                    {
                        sb.AppendFormat("vport: {0}, {1:0.000}, {2:0.000}, {3:0.000}, {4:0.000}" + "\r\n", count, loc.RelX, loc.RelY, 
                            loc.RelX2, loc.RelY2);    

                        BlackScreenVideoContent blackscreenContent = content as BlackScreenVideoContent;
                        if (null != blackscreenContent)
                        {
                            sb.AppendFormat("customdata: BlackScreen:{0},{1},{2},{3}\n", count, 
                                blackscreenContent.Acknowledgement, 
                                blackscreenContent.DwellTime,
                                blackscreenContent.AudioAlert);
                        }

                        //Handles a single-camera window
                        PushVideoContent pushcontent = content as PushVideoContent;

                        // A push window adds no salvo lines. Only its index is queued for the
                        // closing sequence line.
                        if (null != pushcontent)
                        {
                            //though we need to enqueue the sequence number,
                            //We're not really a camera.
                            sequence.Enqueue(count);
                        }
                        else
                        {

                            // A carousel entry with zero dwell falls back to the content's
                            // DefaultDwell. For example, a 5-second default is written as 5000
                            // milliseconds.
                            TimeSpan defaultDwell = TimeSpan.Zero;

                            foreach (CarouselEntry entry in vc.Carousel)
                            {
                                // Entries with no camera, or whose camera has no live feed,
                                // produce no salvo line.
                                if (entry.Camera != null && entry.Camera.HasLive())
                                {
                                    if (entry.Dwell == TimeSpan.Zero)
                                    {
                                        defaultDwell = vc.DefaultDwell;
                                    }
                                    else
                                    {
                                        defaultDwell = entry.Dwell;    
                                    }
                                    
                                    sb.AppendFormat("salvo: {0}, 0, {1},{2}&q={3}" + "\r\n", count, defaultDwell.TotalMilliseconds,
                                        entry.Camera.GetLiveUrl(), vc.Quality);
                                }
                            }

                        }
                    }

                    // Each option is written only when it differs from the receiver's implied
                    // setting: keepaspect only when off, constantquality only when on.
                    if (!vc.KeepAspect)
                    {
                        sb.Append("keepaspect: " + count.ToString() + ",0" + "\n");
                    }
                    if (vc.KeepQuality)
                    {
                        sb.Append("constantquality: " + count.ToString() + ",1" + "\n");
                    }
                    sb.Append("framerate: " + count.ToString() + "," + vc.FrameRate.ToString() + "\n");
                    sb.Append("quality: " + count.ToString() + "," + vc.Quality.ToString() + "\n");
                }
                else
                {
			        // Content that is not video gets only its rectangle line.
			        sb.AppendFormat("vport: {0}, {1:0.000}, {2:0.000}, {3:0.000}, {4:0.000}" + "\r\n" , count, loc.RelX, loc.RelY, 
				        loc.RelX2, loc.RelY2);    
                }
                // This test sits outside the video branch, so any content type that is WebContent
                // gets a url line.
                WebContent webContent = content as WebContent;
                if (webContent != null)
                {
                    sb.AppendFormat("url: {0}, {1:0.000}, {2:0.000}, {3:0.000}, {4:0.000}, \"{5}\"" + "\r\n" , count, loc.RelX, loc.RelY, 
                        loc.RelX2, loc.RelY2, webContent.Url);    
                }
                count++;
            }
            
            //now look for any sequences
            if (sequence.Count > 0)
            {
                // For example, push windows at indexes 1 and 3 give "sequence: 1,3" followed by a
                // line break after the last index.
                sb.Append( "sequence: " );
                while (sequence.Count > 0)
                {
                    sb.Append(sequence.Dequeue());
                    if (sequence.Count == 0)
                    {
                        sb.AppendLine();
                    }
                    else
                    {
                        sb.Append(',');
                    }
                }
            }
            return sb.ToString();
        }
    }
}
