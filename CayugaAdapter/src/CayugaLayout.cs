/*
 * Builds a grid layout of viewports, either from a layout description picked by the user or from a
 * stored grid layer entity, and renders it as a text string of viewport and stream lines. Create
 * and Parse both fill the inherited viewport collection, keyed by viewport ID, and record rows,
 * columns and a type string. The two private lookups convert between that type string and row and
 * column counts, in opposite directions. GetAugaString numbers viewports from zero in the order
 * Viewports returns them. Cameras goes through the adapter stored by Create or Parse, so one of
 * those must run first.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Ocularis;

namespace CayugaAdapter
{
    public class CayugaLayout : Layout
    {
        /// <summary>
        /// Type string such as "ZaldaLia.ViewLayout2x2"; stays empty when Parse meets a grid size
        /// that GetLayoutType does not list.
        /// </summary>
        private string m_strLayoutType = "";
        /// <summary>
        /// Create derives the grid size from the type string and Parse copies it from the entity;
        /// the layout group's Save writes both counts back to storage.
        /// </summary>
        public int m_iRows = 0;
        public int m_iCols = 0;
        /// <summary>
        /// True from Create until the layout group's Save stores the layout; Parse sets it false.
        /// </summary>
        public bool m_bIsNewLayout = false;
        private INVRAdapter m_parentAdapter = null;

        /// <summary>
        /// The description's GUID becomes the type string and GuidGenerate supplies a new numeric
        /// ID. One viewport is made per grid cell, row by row.
        /// </summary>
        public void Create(INVRAdapter adapter, LayoutDescription desc, string strName)
        {
            m_parentAdapter = adapter;
            m_strDisplayName = strName;
            m_strLayoutType = desc.m_strGuid;
            m_strGuid = GuidGenerate.GetGuid();
            m_bIsNewLayout = true;
            // Template locations are used in row-major order, so temp needs at least rows times
            // columns entries; for example, a 2x3 type reads temp[0] to temp[5].
            ViewLocation[] temp = CayugaLayoutTemplate.GetLocations(m_strLayoutType);

            // For an unlisted type, rows and cols keep their initial 0, so both loops are skipped
            // and the layout has no viewports.
            GetRowsAndCols(m_strLayoutType, ref m_iRows, ref m_iCols);

            int i = 0;
            for (int rows = 0; rows < m_iRows; rows++)
            {
                for (int cols = 0; cols < m_iCols; cols++)
                {
                    CayugaViewPort vp = new CayugaViewPort();
                    vp.Create(this);
                    vp.SetLocation(temp[i]);
                    vp.m_iColIndex = cols;
                    vp.m_iRowIndex = rows;
                    // Add throws if two viewports report the same ID.
                    m_viewports.Add(vp.GetID(), vp);
                    i++;
                }
            }
        }

        /// <summary>
        /// Rebuilds a stored layout: each grid element becomes a viewport with the element's stored
        /// cell indices and a camera ID built from the element's ID.
        /// </summary>
        public void Parse(InstallationFacade installObj, INVRAdapter adapter, GridLayerEntity entity)
        {
            m_parentAdapter = adapter;
            m_strDisplayName = entity.Name;
            m_strGuid = entity.ID + "";
            // GetLayoutType takes columns first; for example, 2 rows and 3 columns give
            // "ZaldaLia.ViewLayout2x3".
            m_strLayoutType = GetLayoutType(entity.NumberColums, entity.NumberRows);
            m_bIsNewLayout = false;
            m_iRows = (int)entity.NumberRows;
            m_iCols = (int)entity.NumberColums;
            // An unlisted size leaves the layout with no viewports, and the layout group then
            // skips it.
            if (m_strLayoutType != string.Empty)
            {                
                IReadOnlyList<GridElement> temp = entity.MultiMediaGridElements;
                int i = 0;
                foreach (GridElement ge in temp)
                {
                    CayugaViewPort vp = new CayugaViewPort();
                    vp.m_iColIndex = (int)ge.ColumIndex;
                    vp.m_iRowIndex = (int)ge.RowIndex;

                    // Empty when the entity lookup finds nothing.
                    string cameraId = GetCameraId(installObj, ge.ID);

                    // i is the element's position in the entity's list, not a value computed from
                    // its row and column.
                    vp.Parse(m_parentAdapter, m_strLayoutType, i, cameraId);

                    m_viewports.Add(vp.GetID(), vp);

                    i++;
                }
            }
        }

        //Create camera device Id based on Ocularis requirements
        private string GetCameraId(InstallationFacade installObj, long id)
        {
            // Joins the installation ID, the physical parent's ID and the entity's own ID; for
            // example, parent 12 and channel 34 give "<installation>_12_34_camera". The layout
            // group's GetContentTypeID reads the third underscore-separated part back.
            string cameraId = string.Empty;
            LightweightEntity lw = installObj.EntityAgent.GetLightweightEntity(id);
            if (lw != null)
            {
                long videoChannelId = lw.ID;
                long camId = lw.PhysicalParentID;
                cameraId =  installObj.InstallationID + "_" + camId + "_" + videoChannelId + "_camera";
            }
            return cameraId;
        }

        /// <summary>
        /// The type string's suffix is rows by columns. For an unlisted string, rows and cols keep
        /// the values passed in.
        /// </summary>
        private void GetRowsAndCols(string strLayoutType, ref int rows, ref int cols)
        {
            if (strLayoutType.Equals("ZaldaLia.ViewLayout1x1"))
            {
                rows = 1;
                cols = 1;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout2x2"))
            {
                rows = 2;
                cols = 2;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout3x3"))
            {
                rows = 3;
                cols = 3;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout4x4"))
            {
                rows = 4;
                cols = 4;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout1x2"))
            {
                rows = 1;
                cols = 2;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout1x3"))
            {
                rows = 1;
                cols = 3;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout2x1"))
            {
                rows = 2;
                cols = 1;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout2x3"))
            {
                rows = 2;
                cols = 3;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout3x4"))
            {
                rows = 3;
                cols = 4;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout3x5"))
            {
                rows = 3;
                cols = 5;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout4x5"))
            {
                rows = 4;
                cols = 5;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout4x6"))
            {
                rows = 4;
                cols = 6;
            }
            else if (strLayoutType.Equals("ZaldaLia.ViewLayout5x7"))
            {
                rows = 5;
                cols = 7;
            }
        }

        /// <summary>
        /// Maps the counts back to a type string, taking columns first. Any size not listed, for
        /// example 2 columns by 3 rows, returns empty.
        /// </summary>
        private string GetLayoutType(int iCols, int iRows)
        {
            string strLayoutType = string.Empty;
            if (iCols == 1 && iRows == 1)
            {               
                strLayoutType = ("ZaldaLia.ViewLayout1x1");
            }
            else if (iCols == 2 && iRows == 2)
            {                
                strLayoutType = ("ZaldaLia.ViewLayout2x2");
            }
            else if (iCols == 3 && iRows == 3)
            {                
                strLayoutType = ("ZaldaLia.ViewLayout3x3");
            }            
            else if (iCols == 4 && iRows == 4)
            {                
                strLayoutType = ("ZaldaLia.ViewLayout4x4");
            }
            else if(iCols == 2 && iRows == 1)
            {
                strLayoutType = ("ZaldaLia.ViewLayout1x2");
            }
            else if (iCols == 3 && iRows == 1)
            {
                strLayoutType = ("ZaldaLia.ViewLayout1x3");
            }
            else if (iCols == 1 && iRows == 2)
            {
                strLayoutType = ("ZaldaLia.ViewLayout2x1");
            }
            else if (iCols == 3 && iRows == 2)
            {
                strLayoutType = ("ZaldaLia.ViewLayout2x3");
            }
            else if (iCols == 4 && iRows == 3)
            {
                strLayoutType = ("ZaldaLia.ViewLayout3x4");
            }
            else if (iCols == 5 && iRows == 3)
            {
                strLayoutType = ("ZaldaLia.ViewLayout3x5");
            }
            else if (iCols == 5 && iRows == 4)
            {
                strLayoutType = ("ZaldaLia.ViewLayout4x5");
            }
            else if (iCols == 6 && iRows == 4)
            {
                strLayoutType = ("ZaldaLia.ViewLayout4x6");
            }
            else if (iCols == 7 && iRows == 5)
            {
                strLayoutType = ("ZaldaLia.ViewLayout5x7");
            }
            
            return strLayoutType;
        }
        /// <summary>
        /// Each viewport with video content gets a block of lines and each with web content gets a
        /// url line. i advances for every viewport, including those with neither kind of content,
        /// so numbers can skip.
        /// </summary>
        public override string GetAugaString()
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (ViewPort vp in Viewports())
            {
                ViewLocation loc = vp.GetLocation();
                ViewContent content = vp.GetContent();
                VideoContent content2 = content as VideoContent;
                if (content2 != null)
                {
                    // Relative corner coordinates are printed with three decimals.
                    sb.AppendFormat("vport: {0}, {1:0.000}, {2:0.000}, {3:0.000}, {4:0.000}\r\n", i, loc.RelX, loc.RelY, loc.RelX2, loc.RelY2);
                    TimeSpan dwell = TimeSpan.Zero;
                    // Each carousel entry whose camera has live video gives one salvo line. A zero
                    // dwell falls back to the default; for example, entries of 0 and 5 s give
                    // DefaultDwell and 5000 ms.
                    foreach (CarouselEntry ce in content2.Carousel)
                    {
                        if (ce != null)                            
                        {
                            if (ce.Camera != null)
                            {
                                if (ce.Camera.HasLive())
                                {
                                    if (ce.Dwell == TimeSpan.Zero)
                                    {
                                        dwell = content2.DefaultDwell;
                                    }
                                    else
                                    {
                                        dwell = ce.Dwell;
                                    }                                                                      
                                    sb.AppendFormat("salvo: {0}, 0, {1},{2}&q={3}\r\n", i, dwell.TotalMilliseconds, ce.Camera.GetLiveUrl(), content2.Quality);
                                }
                            }
                        }
                    }
                    // keepaspect and constantquality lines appear only when those settings are
                    // changed from their defaults; framerate and quality lines are written for
                    // every video viewport.
                    if (!content2.KeepAspect)
                    {
                        sb.Append("keepaspect: " + i + ",0\n");
                    }
                    if (content2.KeepQuality)
                    {
                        sb.Append("constantquality: " + i + ",1\n");
                    }
                    sb.Append("framerate: " + i + "," + content2.FrameRate + "\n");
                    sb.Append("quality: " + i + "," + content2.Quality + "\n");
                }
                // Content is tested against both types separately, so a type matching both would
                // emit both outputs.
                WebContent content3 = content as WebContent;
                if (content3 != null)
                {
                    sb.AppendFormat("url: {0}, {1:0.000}, {2:0.000}, {3:0.000}, {4:0.000}, \"{5}\"\r\n", i, loc.RelX, loc.RelY, loc.RelX2, loc.RelY2, content3.Url);
                }
                i++;
            }
            return sb.ToString();
        }

        public override void Activate()
        {
        }

        /// <summary>
        /// Returns all of the adapter's cameras, not only those in this layout. It throws
        /// NullReferenceException if neither Create nor Parse has set the adapter.
        /// </summary>
        public override IEnumerable<ICamera> Cameras()
        {
            return m_parentAdapter.Cameras();
        }

        protected override void LoadViewports()
        {
            //Note that current architecture leaves the viewports in m_viewports instead of using LoadViewports
        }

        public override void SetDisplayNameImpl()
        {
        }
    }
}
