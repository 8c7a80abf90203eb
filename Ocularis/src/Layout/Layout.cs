using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// One saved view of an adapter: a set of viewports, each placed at a ViewLocation and holding
    /// a ViewContent. The adapter's subclass fills m_viewports, either while parsing or on the
    /// first call of Viewports through LoadViewports.
    /// </summary>
    public abstract class Layout
    {
        protected string m_strGuid = "";
        protected string m_strDisplayName = "";
        // Set by the owning group, which is not a subclass, so it is public.
        public bool m_bReadOnly;
        protected Dictionary<string, ViewPort> m_viewports = new Dictionary<string, ViewPort>();

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// The viewports in the order they were added, which is the pane order of GetAugaString.
        /// </summary>
        public IEnumerable<ViewPort> Viewports()
        {
            if (m_viewports.Count == 0)
            {
                LoadViewports();
            }
            return m_viewports.Values;
        }

        protected abstract void LoadViewports();

        /// <summary>
        /// Writes m_strDisplayName into the adapter's own storage of the layout.
        /// </summary>
        public abstract void SetDisplayNameImpl();

        public abstract void Activate();

        public abstract IEnumerable<ICamera> Cameras();

        /// <summary>
        /// The layout as the viewer control reads it: one "vport" line per pane plus its sources.
        /// </summary>
        public abstract string GetAugaString();
    }

    /// <summary>
    /// A layout template an adapter offers: its type id and the name shown for it.
    /// </summary>
    public class LayoutDescription
    {
        public string m_strGuid;
        public string m_strDisplayName;
    }

    /// <summary>
    /// A node of an adapter's tree of layout groups.
    /// </summary>
    public interface ILayoutGroup
    {
        IEnumerable<ILayoutGroup> ChildGroups();
        IEnumerable<Layout> Layouts();
        string GetID();
        string GetDisplayName();
        int GetUserGroupID();
        bool CanAddGroup();
        ILayoutGroup AddGroup(string strName);
        bool CanDeleteChildGroup(ILayoutGroup childGroup);
        void DeleteChildGroup(ILayoutGroup childGroup);
        bool CanChangeName();
        bool SetDisplayName(string name);
        bool IsReadOnly();
        bool CanDeleteLayout(Layout layout);
        void DeleteLayout(Layout layout);
        bool CanAddLayout();
        Layout AddLayout(LayoutDescription desc, string strName);
        void Save();
    }

    /// <summary>
    /// An adapter that keeps layouts on its server.
    /// </summary>
    public interface ILayoutServer
    {
        ILayoutGroup RootGroup();
        void Save();
        LayoutDescription[] GetLayoutTypes();
        ContentDescription[] GetContentTypes();
        bool HasChanges();
    }

    /// <summary>
    /// An adapter that takes push-video (net matrix) commands for the layout being shown.
    /// </summary>
    public interface INetMatrixHandler
    {
        void ActivateView(Layout layout);
    }

    /// <summary>
    /// Thrown by ActivateView when the layout's net matrix can't be started, for example when its
    /// port is taken.
    /// </summary>
    public class NetMatrixHandlerException : System.Exception
    {
        public NetMatrixHandlerException(string message, System.Exception inner) : base(message, inner) { }
    }
}
