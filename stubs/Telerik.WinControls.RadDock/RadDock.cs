// Stand-in for Telerik UI for WinForms' docking (Telerik.WinControls.RadDock): the dock shows its document
// windows as the pages of a Windows Forms TabControl in its main document container, activates, hides,
// shows and closes them with the dock's events, offers the tab context menu through ContextMenuService,
// and saves and restores the order and the active window of its windows as XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls.Localization;
using Telerik.WinControls.UI.Localization;

namespace Telerik.WinControls.UI.Docking
{
    public enum DockState { Docked, TabbedDocument, Hidden, AutoHide, Floating }
    public enum DockWindowCloseAction { Close, CloseAndDispose, Hide }
    public enum ContextMenuType { DockWindow, ActiveWindowList }

    public class DockWindow : TabPage
    {
        public DockWindow()
        {
            TabStripItem = new TabStripItem(this);
        }

        public TabStripItem TabStripItem { get; private set; }
        public RadDock DockManager { get; internal set; }
        public DockState DockState { get; internal set; } = DockState.Hidden;
        public DockWindowCloseAction CloseAction { get; set; }
        public Image Image { get; set; }
        public AutoScaleMode AutoScaleMode { get; set; }
        public SizeF AutoScaleDimensions { get; set; }
        public DockTabStrip TabStrip { get { return DockManager == null ? null : DockManager.DocumentTabStrip; } }
        public DockTabStrip DockTabStrip { get { return TabStrip; } }

        /// <summary>Takes the window off its tab strip; Show puts it back.</summary>
        public new void Hide()
        {
            if (DockManager != null) DockManager.HideWindow(this);
        }

        public new void Show()
        {
            if (DockManager != null) DockManager.ShowWindow(this);
        }

        public void Close()
        {
            if (DockManager != null) DockManager.CloseWindow(this);
        }
    }

    public class DocumentWindow : DockWindow
    {
    }

    public class DockTabStrip : TabControl
    {
        public SplitPanelSizeInfo SizeInfo { get; } = new SplitPanelSizeInfo();
        public bool TabStripVisible { get; set; } = true;
        public new DockWindow SelectedTab { get { return base.SelectedTab as DockWindow; } set { base.SelectedTab = value; } }
        public DockWindow ActiveWindow { get { return SelectedTab; } }
    }

    public class DocumentTabStrip : DockTabStrip
    {
    }

    public class DocumentContainer : RadSplitContainer
    {
    }

    public class RadDock : RadSplitContainer
    {
        private readonly List<DockWindow> windows = new List<DockWindow>();
        private readonly DocumentTabStrip tabStrip = new DocumentTabStrip { Dock = DockStyle.Fill };
        private readonly ContextMenuService menuService = new ContextMenuService();
        private DocumentContainer mainContainer;
        private DockWindow active;

        public event DockWindowCancelEventHandler ActiveWindowChanging;
        public event DockWindowEventHandler ActiveWindowChanged;
        public event DockWindowCancelEventHandler DockWindowClosing;

        public RadDock()
        {
            Controls.Add(tabStrip);
            tabStrip.Selected += delegate { ActiveWindow = tabStrip.SelectedTab; };
            tabStrip.MouseUp += TabStripMouseUp;
        }

        public bool IsCleanUpTarget { get; set; }
        internal DocumentTabStrip DocumentTabStrip { get { return tabStrip; } }
        public DockWindowCollection DockWindows { get { return new DockWindowCollection(windows); } }

        /// <summary>The container the document tab strip sits in.</summary>
        public DocumentContainer MainDocumentContainer
        {
            get { return mainContainer; }
            set
            {
                mainContainer = value;
                value.Dock = DockStyle.Fill;
                value.Controls.Add(tabStrip);
            }
        }

        public T GetService<T>() where T : class { return menuService as T; }

        public IEnumerable<T> GetWindows<T>() where T : DockWindow { return windows.OfType<T>().ToList(); }

        public void AddDocument(DockWindow window)
        {
            windows.Add(window);
            window.DockManager = this;
            ShowWindow(window);
        }

        public void ActivateWindow(DockWindow window)
        {
            ActiveWindow = window;
        }

        public DockWindow ActiveWindow
        {
            get { return active; }
            set
            {
                if (value == active) return;
                if (active != null && ActiveWindowChanging != null)
                {
                    var args = new DockWindowCancelEventArgs(active, value);
                    ActiveWindowChanging(this, args);
                    if (args.Cancel) { tabStrip.SelectedTab = active; return; }
                }
                active = value;
                if (value != null && value.DockState != DockState.Hidden && tabStrip.SelectedTab != value) tabStrip.SelectedTab = value;
                if (value != null && ActiveWindowChanged != null) ActiveWindowChanged(this, new DockWindowEventArgs(value));
            }
        }

        internal void HideWindow(DockWindow window)
        {
            tabStrip.TabPages.Remove(window);
            window.DockState = DockState.Hidden;
            if (active == window) active = tabStrip.SelectedTab;
        }

        internal void ShowWindow(DockWindow window)
        {
            if (!tabStrip.TabPages.Contains(window)) tabStrip.TabPages.Add(window);
            window.DockState = DockState.TabbedDocument;
        }

        /// <summary>Asks DockWindowClosing first; a window whose CloseAction is Hide is only hidden.</summary>
        public void CloseWindow(DockWindow window)
        {
            var args = new DockWindowCancelEventArgs(null, window);
            if (DockWindowClosing != null) DockWindowClosing(this, args);
            if (args.Cancel) return;
            HideWindow(window);
            if (window.CloseAction == DockWindowCloseAction.Hide) return;
            windows.Remove(window);
            window.DockManager = null;
            if (window.CloseAction == DockWindowCloseAction.CloseAndDispose) window.Dispose();
        }

        public void RemoveAllDocumentWindows()
        {
            foreach (DocumentWindow window in GetWindows<DocumentWindow>()) CloseWindow(window);
        }

        /// <summary>Writes each window's name, text and state in tab order, marking the active one.</summary>
        public void SaveToXml(TextWriter writer)
        {
            using (XmlWriter xml = XmlWriter.Create(writer))
            {
                xml.WriteStartElement("RadDock");
                foreach (DockWindow window in windows.OrderBy(w => w.DockState == DockState.Hidden ? int.MaxValue : tabStrip.TabPages.IndexOf(w)))
                {
                    xml.WriteStartElement(window is DocumentWindow ? "DocumentWindow" : "DockWindow");
                    xml.WriteAttributeString("Name", window.Name);
                    xml.WriteAttributeString("Text", window.Text);
                    xml.WriteAttributeString("DockState", window.DockState.ToString());
                    if (window == active) xml.WriteAttributeString("Active", "true");
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }

        /// <summary>Puts the windows that the XML names (by name, else text) back in its order and state.</summary>
        public void LoadFromXml(TextReader reader)
        {
            var document = new XmlDocument();
            document.Load(reader);
            DockWindow activate = null;
            foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                DockWindow window = windows.FirstOrDefault(w => w.Name != "" && w.Name == element.GetAttribute("Name"))
                                    ?? windows.FirstOrDefault(w => w.Text == element.GetAttribute("Text"));
                if (window == null) continue;
                tabStrip.TabPages.Remove(window);
                if (element.GetAttribute("DockState") == DockState.Hidden.ToString()) window.DockState = DockState.Hidden;
                else ShowWindow(window);
                if (element.GetAttribute("Active") == "true") activate = window;
            }
            if (activate != null) ActiveWindow = activate;
        }

        private void TabStripMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            for (int i = 0; i < tabStrip.TabCount; i++)
            {
                if (!tabStrip.GetTabRect(i).Contains(e.Location)) continue;
                var window = (DockWindow)tabStrip.TabPages[i];
                ActiveWindow = window;
                var close = new RadMenuItem(LocalizationProvider<RadDockLocalizationProvider>.CurrentProvider.GetLocalizedString(RadDockStringId.ContextMenuClose));
                close.Click += delegate { CloseWindow(window); };
                var args = new ContextMenuDisplayingEventArgs(ContextMenuType.DockWindow, window);
                args.MenuItems.Add(close);
                menuService.OnDisplaying(args);
                if (args.Cancel) return;
                var menu = new RadContextMenu();
                foreach (RadItem item in args.MenuItems) menu.Items.Add(item);
                menu.Show(tabStrip, e.Location);
                return;
            }
        }
    }

    public class DockWindowCollection : IEnumerable<DockWindow>
    {
        private readonly List<DockWindow> windows;
        internal DockWindowCollection(List<DockWindow> windows) { this.windows = windows; }

        public int Count { get { return windows.Count; } }

        /// <summary>The window of that name; an unknown name throws.</summary>
        public DockWindow this[string name]
        {
            get
            {
                DockWindow window = windows.FirstOrDefault(w => w.Name == name);
                if (window == null) throw new ArgumentException("No dock window named " + name);
                return window;
            }
        }

        public DockWindow[] GetWindows(DockState state) { return windows.Where(w => w.DockState == state).ToArray(); }
        public IEnumerator<DockWindow> GetEnumerator() { return windows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ContextMenuService
    {
        public event ContextMenuDisplayingEventHandler ContextMenuDisplaying;
        internal void OnDisplaying(ContextMenuDisplayingEventArgs e) { if (ContextMenuDisplaying != null) ContextMenuDisplaying(this, e); }
    }

    public delegate void ContextMenuDisplayingEventHandler(object sender, ContextMenuDisplayingEventArgs e);

    public class ContextMenuDisplayingEventArgs : CancelEventArgs
    {
        public ContextMenuDisplayingEventArgs(ContextMenuType type, DockWindow window)
        {
            MenuType = type;
            DockWindow = window;
        }
        public ContextMenuType MenuType { get; private set; }
        public DockWindow DockWindow { get; private set; }
        public List<RadMenuItemBase> MenuItems { get; } = new List<RadMenuItemBase>();
    }

    public delegate void DockWindowEventHandler(object sender, DockWindowEventArgs e);

    public class DockWindowEventArgs : EventArgs
    {
        public DockWindowEventArgs(DockWindow window) { DockWindow = window; }
        public DockWindow DockWindow { get; private set; }
    }

    public delegate void DockWindowCancelEventHandler(object sender, DockWindowCancelEventArgs e);

    public class DockWindowCancelEventArgs : CancelEventArgs
    {
        public DockWindowCancelEventArgs(DockWindow oldWindow, DockWindow newWindow)
        {
            OldWindow = oldWindow;
            NewWindow = newWindow;
        }
        public DockWindow OldWindow { get; private set; }
        public DockWindow NewWindow { get; private set; }
    }
}

namespace Telerik.WinControls.UI.Localization
{
    public class RadDockLocalizationProvider : LocalizationProvider<RadDockLocalizationProvider>
    {
    }

    public static class RadDockStringId
    {
        public const string ContextMenuFloating = "ContextMenuFloating";
        public const string ContextMenuDockable = "ContextMenuDockable";
        public const string ContextMenuTabbedDocument = "ContextMenuTabbedDocument";
        public const string ContextMenuAutoHide = "ContextMenuAutoHide";
        public const string ContextMenuHide = "ContextMenuHide";
        public const string ContextMenuClose = "ContextMenuClose";
        public const string ContextMenuCloseAll = "ContextMenuCloseAll";
        public const string ContextMenuCloseAllButThis = "ContextMenuCloseAllButThis";
        public const string ContextMenuMoveToPreviousTabGroup = "ContextMenuMoveToPreviousTabGroup";
        public const string ContextMenuMoveToNextTabGroup = "ContextMenuMoveToNextTabGroup";
        public const string ContextMenuNewHorizontalTabGroup = "ContextMenuNewHorizontalTabGroup";
        public const string ContextMenuNewVerticalTabGroup = "ContextMenuNewVerticalTabGroup";
        public const string ToolTabStripCloseButton = "ToolTabStripCloseButton";
        public const string ToolTabStripDockStateButton = "ToolTabStripDockStateButton";
        public const string ToolTabStripUnpinButton = "ToolTabStripUnpinButton";
        public const string ToolTabStripPinButton = "ToolTabStripPinButton";
        public const string DocumentTabStripCloseButton = "DocumentTabStripCloseButton";
        public const string DocumentTabStripListButton = "DocumentTabStripListButton";
    }
}
