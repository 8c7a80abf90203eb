/*
 * Holds a tree of layout groups loaded from an installation and writes their layouts back to it.
 * Discover is the entry point for the top node. It records the installation, sets the installation
 * ID that GuidGenerate uses, and parses the folder entity with ID 0 into a single child group.
 * That child's layouts are the view configurations the current user holds the mobile right for.
 * AddLayout and AddGroup change only memory, while DeleteLayout also deletes the stored entity at
 * once. Save, called on the top node, stores each child group's layouts as grid layer entities
 * with one element per viewport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ocularis;

using System.Windows.Forms;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

using ErrorCode = SolneDor.Base.ErrorCode;
namespace CayugaAdapter
{
    public class CayugaLayoutGroup : ILayoutGroup
    {
        /// <summary>
        /// Keyed by each child's GetID value at the time it was added.
        /// </summary>
        private Dictionary<string, ILayoutGroup> m_childGroups = new Dictionary<string, ILayoutGroup>();
        private Dictionary<string, Layout> m_layouts = new Dictionary<string, Layout>();
        private string m_strGuid = "Guid Not Set";
        private string m_strDisplayName = "Display Name Not Set";
        private int m_iUserGroupID = -1;
        private bool m_bCanAddChildGroup = false;
        private bool m_bCanBeDeleted = true;
        private bool m_bReadOnly = false;
        /// <summary>
        /// Set only by Discover; the top node can neither be renamed nor take layouts.
        /// </summary>
        private bool m_bTopLevelNode = false;
        private INVRAdapter m_parentAdapter = null;
        private InstallationFacade m_install = null;
        private LightweightEntity _lwEntity = null;

        public void Discover(INVRAdapter adapter, InstallationFacade installObj)
        {
            m_parentAdapter = adapter;
            m_bTopLevelNode = true;
            m_install = installObj;            
            // Must be set before any layout is created, because GuidGenerate.GetGuid reads it to
            // produce new layout IDs.
            GuidGenerate._InstallationId = installObj.InstallationID;
            foreach (LightweightEntity lw in installObj.EntityAgent.GetLightweightEntitiesByType(EntityType.SolneDorViewConfigFolder))
            {
                // Parse reads entity.Name, so a folder with ID 0 must exist here.
                if (lw.ID == 0)
                {
                    _lwEntity = lw;                    
                    break;
                }
            }
            CayugaLayoutGroup newGroup = new CayugaLayoutGroup();
            // The child is added before Parse sets its ID, so its key is the initial value "Guid
            // Not Set" rather than the folder ID.
            m_childGroups.Add(newGroup.GetID(), newGroup);
            newGroup.Parse(m_parentAdapter, installObj, _lwEntity);
        }
 
        /// <summary>
        /// Gathers the IDs of view-config children the current user holds the mobile right for,
        /// then fetches them in one call. A grid layer is kept only if it yields at least one
        /// viewport; non-grid entities and repeated IDs are skipped. If the fetch fails, no layouts
        /// are added.
        /// </summary>
        private void Parse(INVRAdapter adapter, InstallationFacade installObj, LightweightEntity entity)
        {
            m_install = installObj;
            _lwEntity = entity;            
            m_strDisplayName = entity.Name;
            m_strGuid = Convert.ToString(entity.ID);
            m_parentAdapter = adapter;
            List<long> ids = new List<long>();   
            foreach (LightweightEntity lw in entity.GetLogicalChildren())
            {
                if (lw.Type == EntityType.SolneDorViewConfig)
                {
                    if (lw.CurrentUserHasRight(RightType.SolneDorMobile))
                    {
                        ids.Add(lw.ID);
                    }
                }
            }
            MethodResult <List<HeavyweightEntity>> entities = installObj.EntityAgent.GetHeavyweightEntitiesByID(ids);
            if (entities.Result.Code == ErrorCode.NoError)
            {
                foreach (HeavyweightEntity he in entities.ReturnValue)
                {
                    CayugaLayout newLayout = new CayugaLayout();
                    GridLayerEntity ent = he as GridLayerEntity;
                    if (ent != null)
                    {
                        newLayout.Parse(installObj, m_parentAdapter, ent);
                        // An empty layout results from an unlisted grid size or a grid with no
                        // elements.
                        if (newLayout.Viewports().Any())
                        {
                            if (!m_layouts.ContainsKey(newLayout.GetID()))
                                m_layouts.Add(newLayout.GetID(), (Layout)newLayout);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The layout exists only in this group's dictionary until Save stores it.
        /// </summary>
        public Layout AddLayout(LayoutDescription desc, string strName)
        {
            CayugaLayout newLayout = new CayugaLayout();
            newLayout.Create(m_parentAdapter, desc, strName);
            m_layouts.Add(newLayout.GetID(), newLayout);
            return newLayout;
        }

        public IEnumerable<ILayoutGroup> ChildGroups()
        {
            return m_childGroups.Values;
        }

        public IEnumerable<Layout> Layouts()
        {
            return m_layouts.Values;
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public int GetUserGroupID()
        {
            return m_iUserGroupID;
        }
        public bool CanAddGroup()
        {
            return m_bCanAddChildGroup;
        }

        /// <summary>
        /// CreateNew sets only the ID and name, so the new group has no adapter and no
        /// installation.
        /// </summary>
        public ILayoutGroup AddGroup(string strName)
        {
            CayugaLayoutGroup newGroup = new CayugaLayoutGroup();
            newGroup.CreateNew(this, strName);
            m_childGroups.Add(newGroup.GetID(), newGroup);
            return newGroup;
        }

        private void CreateNew(CayugaLayoutGroup parentGroup, string strName)
        {
            m_strGuid = Guid.NewGuid().ToString();
            m_strDisplayName = strName;
        }

        public bool CanDeleteChildGroup(ILayoutGroup childGroup)
        {
            return false;
        }


        public void DeleteChildGroup(ILayoutGroup childGroup)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }        
        public bool CanChangeName()
        {
            return !m_bReadOnly && !m_bTopLevelNode;
        }

        public bool SetDisplayName(string name)
        {
            try
            {
                m_strDisplayName = name;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsReadOnly()
        {
            return false;
        }

        public bool CanDeleteLayout(Layout layout)
        {
            return !m_bReadOnly;
        }

        /// <summary>
        /// Finds the key of the entry whose ID matches and removes it, then deletes the stored
        /// entity by its numeric ID. With no match the key stays empty and Remove does nothing. Any
        /// exception, such as a non-numeric ID, is swallowed after the in-memory removal has
        /// already happened.
        /// </summary>
        public void DeleteLayout(Layout llayout)
        {
            string strKey = string.Empty;
            try
            {
                foreach (KeyValuePair<string, Layout> layout in m_layouts)
                {                    
                    CayugaLayout temp = layout.Value as CayugaLayout;
                    if (temp.GetID() == llayout.GetID())
                    {
                        strKey = layout.Key;
                        break;
                    }
                }

                m_layouts.Remove(strKey);                
                Error err = m_install.EntityAgent.DeleteEntity(Convert.ToInt64(llayout.GetID()));
            }
            catch (Exception)
            {
            }
        }

        public bool CanAddLayout()
        {
            if (m_bTopLevelNode)
                return false;
            return !m_bReadOnly;
        }

        /// <summary>
        /// Every layout is stored, whether it is new or was parsed. Each child group's layouts are
        /// read through m_layouts, and the top node's m_install must be set by Discover first.
        /// </summary>
        public void Save()
        {
            List<GridElement> gridElements = new List<GridElement>();
            
            foreach (KeyValuePair<string, ILayoutGroup> group in m_childGroups)
            {
                CayugaLayoutGroup cayLayoutGrp = group.Value as CayugaLayoutGroup;
                foreach (KeyValuePair<string,Layout> layout in cayLayoutGrp.m_layouts)
                {
                    CayugaLayout cayLayout = layout.Value as CayugaLayout;
                    // Cleared for each layout so its entity gets only that layout's viewports.
                    gridElements.Clear();
                    foreach (ViewPort viewPort in cayLayout.Viewports())
                    {                      
                        // The camera channel ID, or 0 for a viewport with no camera.
                        long content_type_id = GetContentTypeID(viewPort);
                        GridElement grid = new GridElement(m_install.InstallationID, content_type_id, (viewPort as CayugaViewPort).m_iColIndex,
                            (viewPort as CayugaViewPort).m_iRowIndex);
                        gridElements.Add(grid);
                    }

                    int cols = cayLayout.m_iCols;
                    int rows = cayLayout.m_iRows;
                    string name = cayLayout.GetDisplayName();

                    // Layout IDs are numeric strings, from GuidGenerate for new layouts or from
                    // the entity ID for parsed ones.
                    GridLayerEntity gridLayer = new GridLayerEntity((long)Convert.ToUInt64(cayLayout.GetID()), 
                        name,
                        10050L,
                        gridElements, rows, cols);                    
                   
                    Error err = m_install.EntityAgent.AddEntityWithoutPhysicalParent( gridLayer, 0, -1);
                    // When the store fails, the layout gets no right grant and m_bIsNewLayout
                    // stays unchanged.
                    if (err.Code != ErrorCode.NoError)
                        continue;

                    // Grants the current user the mobile right on the stored layout and saves the
                    // user.
                    User newUser = m_install.AuthAgent.GetUser(m_install.AuthAgent.CurrentUserID);
                    Right rt = new Right(RightType.SolneDorMobile, gridLayer.ID);                    
                    newUser.Rights.Add(rt);
                    Error result = m_install.EntityAgent.SetEntity(newUser);                    
                    
                    cayLayout.m_bIsNewLayout = false;                   
                }
            }
        }

        /// <summary>
        /// Uses the first carousel entry that has a camera and returns the third
        /// underscore-separated part of that camera's ID as a number; for example, "X_12_34_camera"
        /// gives 34. Returns 0 when no entry has a camera. The content must be a CayugaViewContent.
        /// </summary>
        private long GetContentTypeID(ViewPort viewport)
        {
            long id = 0;
            string strCameraID = string.Empty;
            char[] delimit = { '_' };
            ViewContent viewContent = (viewport as CayugaViewPort).GetContent();
            List<CarouselEntry> carousel = (viewContent as CayugaViewContent).Carousel;
            foreach (CarouselEntry c in carousel)
            {
                if (c != null)
                {
                    ICamera cam = c.Camera;
                    if (cam != null)
                    {
                        string[] strCamID = cam.GetID().Split(delimit);
                        strCameraID = strCamID[2];
                        id = (long)Convert.ToUInt64(strCameraID);                        
                        break;
                    }
                    
                }
            }
            return id;
        }

        public Layout UpdateLayoutType(Layout layout, LayoutDescription desc)
        {
            throw new NotSupportedException();
        }
    }
}
