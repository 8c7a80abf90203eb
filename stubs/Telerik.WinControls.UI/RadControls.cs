// Stand-ins for the smaller Telerik UI for WinForms controls (Telerik.WinControls.UI): panel, ribbon bar,
// track bar, and the tab element of a dock's tab strip, each on the plain Windows Forms control beneath.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;

namespace Telerik.WinControls.UI
{
    public class RadPanelElement : RadElement
    {
    }

    public class RadPanel : Panel, ISupportInitialize
    {
        public RootRadElement RootElement { get; } = new RootRadElement();
        public RadPanelElement PanelElement { get; } = new RadPanelElement();
        public string ThemeName { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>The ribbon bar the client keeps empty: an empty strip.</summary>
    public class RadRibbonBar : Control, ISupportInitialize
    {
        public RootRadElement RootElement { get; } = new RootRadElement();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadTrackBarItem : RadElement
    {
        public Color TickColor { get; set; }
        public int SlideAreaWidth { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
    }

    public class RadTrackBarElement : RadTrackBarItem
    {
    }

    public class RadTrackBar : TrackBar, ISupportInitialize
    {
        private readonly RadTrackBarElement element = new RadTrackBarElement();
        public RootRadElement RootElement { get; } = new RootRadElement();
        public RadElement GetChildAt(int index) { return element; }
        public int SlideAreaWidth { get; set; }
        public int ThumbWidth { get; set; }
        public Color TicksColor { get; set; }
        public bool UseCompatibleTextRendering { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>The tab of a dock window: its text is the window's caption.</summary>
    public class TabStripItem : RadElement
    {
        private readonly Control owner;
        public TabStripItem(Control owner) { this.owner = owner; }
        public new string Text
        {
            get { return owner.Text; }
            set { owner.Text = value; }
        }
        public RadElement TabPanel { get; } = new RadElement();
    }
}
