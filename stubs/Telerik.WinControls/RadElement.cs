// Stand-in for Telerik UI for WinForms' element model (Telerik.WinControls): the visual elements the
// controls are built of. Here an element only keeps the properties the client sets; the stand-in
// controls draw with the plain Windows Forms controls beneath them.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }
    public enum GradientStyles { Solid, Linear, Radial, Glass, OfficeGlass, Gel, Vista }
    public enum BorderBoxStyle { SingleBorder, FourBorders, OuterInnerBorders }

    public class RadElement
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public ElementVisibility Visibility { get; set; }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public Padding Padding { get; set; }
        public bool StretchHorizontally { get; set; }
        public bool StretchVertically { get; set; }
        public bool AutoSize { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BackColor3 { get; set; }
        public Color BackColor4 { get; set; }
        public Color ForeColor { get; set; }
        public GradientStyles GradientStyle { get; set; }
        public Image Image { get; set; }
        public Size Size { get; set; }
        public Point Location { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
    }

    public class RootRadElement : RadElement
    {
    }

    /// <summary>An element the user acts on: a menu item, a button.</summary>
    public class RadItem : RadElement
    {
        public string ToolTipText { get; set; }
        public string AccessibleDescription { get; set; }
        public string AccessibleName { get; set; }
        public event EventHandler Click;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;

        public void PerformClick()
        {
            OnClick(EventArgs.Empty);
        }

        protected internal virtual void OnClick(EventArgs e)
        {
            if (Click != null) Click(this, e);
        }

        protected internal void OnMouseDown(MouseEventArgs e) { if (MouseDown != null) MouseDown(this, e); }
        protected internal void OnMouseUp(MouseEventArgs e) { if (MouseUp != null) MouseUp(this, e); }
    }

    /// <summary>Keeps the theme names the client sets; the stand-in draws one plain theme.</summary>
    public class RadThemeManager : System.ComponentModel.Component
    {
    }
}

namespace Telerik.WinControls.Enumerations
{
    public enum ImageScaling { None, SizeToFit }
}

namespace Telerik.WinControls.Primitives
{
    public class ImagePrimitive : RadElement
    {
        public Telerik.WinControls.Enumerations.ImageScaling ImageScaling { get; set; }
    }
}

namespace Telerik.WinControls.Localization
{
    /// <summary>The strings a control shows are asked of CurrentProvider.</summary>
    public class LocalizationProvider<T> where T : class, new()
    {
        private static T current;
        public static T CurrentProvider
        {
            get { return current ?? (current = new T()); }
            set { current = value; }
        }

        public virtual string GetLocalizedString(string id)
        {
            return string.Empty;
        }
    }
}

namespace Telerik.WinControls
{
    /// <summary>The items of a menu or element; Changed lets the owning control show them.</summary>
    public class RadItemOwnerCollection : System.Collections.ObjectModel.Collection<RadItem>
    {
        public event EventHandler Changed;

        public void AddRange(params RadItem[] items)
        {
            foreach (RadItem item in items) Add(item);
        }

        protected override void InsertItem(int index, RadItem item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
        private void OnChanged() { if (Changed != null) Changed(this, EventArgs.Empty); }
    }

    public static class ControlHelper
    {
        /// <summary>The control's children, and with recursive their children too, depth first.</summary>
        public static System.Collections.Generic.IEnumerable<Control> EnumChildControls(Control parent, bool recursive)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                if (recursive)
                    foreach (Control grandChild in EnumChildControls(child, true))
                        yield return grandChild;
            }
        }
    }

    public class RadDragOverEventArgs : EventArgs
    {
        public object HitTarget { get; set; }
        public bool CanDrop { get; set; }
    }

    public class RadDropEventArgs : EventArgs
    {
        public object HitTarget { get; set; }
        public bool Handled { get; set; }
    }
}
