// Stand-in for Telerik UI for WinForms' menus (Telerik.WinControls.UI): RadMenu shows its items on a
// Windows Forms MenuStrip and a context menu shows them on a ContextMenuStrip; a click on the strip item
// clicks the Telerik item.
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    public class RadMenuItemBase : RadItem
    {
        public int ImageIndex { get; set; } = -1;
        public string ImageKey { get; set; }
        public ContentAlignment ImageAlignment { get; set; }
        public TextImageRelation TextImageRelation { get; set; }
        public RadElement LeftColumnElement { get; } = new ImagePrimitive();

        /// <summary>The Windows Forms item that shows this one.</summary>
        internal virtual ToolStripItem CreateStripItem(ImageList images)
        {
            Image image = Image ?? (images != null && ImageIndex >= 0 && ImageIndex < images.Images.Count ? images.Images[ImageIndex] : null);
            var strip = new ToolStripMenuItem(Text, image) { Name = Name, ToolTipText = ToolTipText, Enabled = Enabled };
            strip.Visible = Visibility == ElementVisibility.Visible;
            strip.MouseEnter += delegate { strip.ToolTipText = ToolTipText; };
            strip.Click += delegate { PerformClick(); };
            strip.MouseDown += delegate (object s, MouseEventArgs e) { OnMouseDown(e); };
            strip.MouseUp += delegate (object s, MouseEventArgs e) { OnMouseUp(e); };
            return strip;
        }
    }

    public class RadMenuItem : RadMenuItemBase
    {
        public RadMenuItem() { }
        public RadMenuItem(string text) { Text = text; }
    }

    public class RadMenuSeparatorItem : RadMenuItemBase
    {
        internal override ToolStripItem CreateStripItem(ImageList images) { return new ToolStripSeparator(); }
    }

    public class RadMenu : MenuStrip, System.ComponentModel.ISupportInitialize
    {
        private readonly RadItemOwnerCollection items = new RadItemOwnerCollection();

        public RadMenu()
        {
            items.Changed += delegate { Rebuild(); };
        }

        public new RadItemOwnerCollection Items { get { return items; } }
        public RootRadElement RootElement { get; } = new RootRadElement();

        private void Rebuild()
        {
            base.Items.Clear();
            foreach (RadItem item in items)
                base.Items.Add(((RadMenuItemBase)item).CreateStripItem(ImageList));
        }

        protected override void OnCreateControl()
        {
            Rebuild();
            base.OnCreateControl();
        }

        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { Rebuild(); }
    }

    public class RadContextMenu
    {
        public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();

        public void Show(Control control, Point location)
        {
            var strip = new ContextMenuStrip();
            foreach (RadItem item in Items)
                strip.Items.Add(((RadMenuItemBase)item).CreateStripItem(null));
            strip.Show(control, location);
        }
    }
}
