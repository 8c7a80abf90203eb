// Stand-in for Telerik UI for WinForms' split container (Telerik.WinControls.UI): a panel that lays its
// split panels side by side (Vertical) or stacked (Horizontal); absolute panels keep their size, a panel
// whose minimum and maximum agree keeps that, the others share what is left; collapsed panels are hidden.
// A panel's container lays its panels out again when the panel's size mode or absolute size changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI.Docking;

namespace Telerik.WinControls.UI.Docking
{
    public enum SplitPanelSizeMode { Auto, Absolute, Relative, Fill }
}

namespace Telerik.WinControls.UI
{
    public class SplitPanelSizeInfo : INotifyPropertyChanged
    {
        private SplitPanelSizeMode sizeMode;
        private Size absoluteSize = new Size(200, 200);

        public event PropertyChangedEventHandler PropertyChanged;
        public SizeF AutoSizeScale { get; set; }
        public Size SplitterCorrection { get; set; }

        public SplitPanelSizeMode SizeMode
        {
            get { return sizeMode; }
            set { sizeMode = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SizeMode))); }
        }

        public Size AbsoluteSize
        {
            get { return absoluteSize; }
            set { absoluteSize = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AbsoluteSize))); }
        }

        public Size MinimumSize { get; set; }
        public Size MaximumSize { get; set; }
    }

    public class SplitPanel : Panel, ISupportInitialize
    {
        private bool collapsed;
        public RootRadElement RootElement { get; } = new RootRadElement();
        public SplitPanelSizeInfo SizeInfo { get; } = new SplitPanelSizeInfo();
        public string ThemeName { get; set; }

        public SplitPanel()
        {
            SizeInfo.PropertyChanged += delegate { if (Parent != null) Parent.PerformLayout(); };
        }

        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                collapsed = value;
                Visible = !value;
                if (Parent != null) Parent.PerformLayout();
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadSplitContainer : SplitPanel
    {
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public int SplitterWidth { get; set; } = 4;
        public event SplitterEventHandler SplitterMoved;

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var panels = new List<SplitPanel>();
            foreach (Control child in Controls)
                if (child is SplitPanel && !((SplitPanel)child).Collapsed) panels.Add((SplitPanel)child);
            if (panels.Count == 0) return;
            bool vertical = Orientation == Orientation.Vertical;
            Rectangle area = DisplayRectangle;
            int total = (vertical ? area.Width : area.Height) - SplitterWidth * (panels.Count - 1);
            var lengths = new int[panels.Count];
            int free = total, shares = 0;
            for (int i = 0; i < panels.Count; i++)
            {
                SplitPanelSizeInfo info = panels[i].SizeInfo;
                int min = vertical ? info.MinimumSize.Width : info.MinimumSize.Height;
                int max = vertical ? info.MaximumSize.Width : info.MaximumSize.Height;
                if (info.SizeMode == SplitPanelSizeMode.Absolute)
                    lengths[i] = vertical ? info.AbsoluteSize.Width : info.AbsoluteSize.Height;
                else if (max > 0 && max == min)
                    lengths[i] = max;
                else
                {
                    lengths[i] = -1;
                    shares++;
                    continue;
                }
                free -= lengths[i];
            }
            int position = vertical ? area.Left : area.Top;
            for (int i = 0; i < panels.Count; i++)
            {
                int length = lengths[i] >= 0 ? lengths[i] : Math.Max(0, free / shares);
                panels[i].Bounds = vertical ? new Rectangle(position, area.Top, length, area.Height)
                                            : new Rectangle(area.Left, position, area.Width, length);
                position += length + SplitterWidth;
            }
        }
    }
}
