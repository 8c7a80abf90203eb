/*
 * Holds one table column's layout and raises PropertyChanged as values change, so a bound grid can
 * follow. The Width and Visible setters call each other, and each stores its own field first. The
 * nested call then finds nothing to change, and the recursion stops after one round. WidthFixed
 * blocks width changes and AlwaysVisible blocks hiding.
 */
namespace SolneDor.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// Width and Visible drive each other. A width of zero or less hides the column. Hiding sets
    /// the width to 0, and showing a column of no width sets it to 300.
    /// </summary>
    public class TableColumnInfos : INotifyPropertyChanged
    {
        public bool WidthFixed { get; set; }
        public bool AlwaysVisible { get; set; }
        public bool OrderIndexFixed { get; set; }
        private int _orderIndex;
        private bool _visible = true;
        private const int HIDE_COLUMN_WIDTH = 0;
        private const int DEFAULT_WIDTH = 100;
        private const int DEFAULT_COLUMN_WIDTH = 300;
        private const string DEFAULT_HEADER = "unknown";
        public event PropertyChangedEventHandler PropertyChanged;
        private int _width;

        public TableColumnInfos()
        {
            this.Width = TableColumnInfos.DEFAULT_WIDTH;
            this.Header = TableColumnInfos.DEFAULT_HEADER;
            this.OrderIndex = 0;
        }

        public TableColumnInfos(int orderIndex) : this()
        {
            this.OrderIndex = orderIndex;
        }

        /// <summary>
        /// This constructor doesn't chain to the default one and sets Width before Visible. ("A",
        /// 200, 1, false) therefore ends with Width 0. ("A", 0, 1, true) leaves Width 0 and Visible
        /// true, because neither setter sees a change from the field defaults.
        /// </summary>
        public TableColumnInfos(string header, int width, int orderIndex, bool visible)
        {
            this.Width = width;
            this.Visible = visible;
            this.Header = header;
            this.OrderIndex = orderIndex;
        }

        public int OrderIndex
        {
            get { return _orderIndex; }
            set
            {
                if (_orderIndex != value)
                {
                    _orderIndex = value;
                    OnPropertyChanged("OrderIndex");
                }
            }
        }

        public string Header { get; set; }

        public int Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    // While WidthFixed is set, the value is dropped and _width keeps its old
                    // value.
                    if (!WidthFixed)
                    {
                        if (value < 0)
                        {
                            value = 0;
                        }
                        this._width = value;
                        // A positive width shows the column and zero hides it: Width = -5 is
                        // clamped to 0 and turns Visible false.
                        this.Visible = value > 0;
                    }
                   
                    OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Visible property, always true while AlwaysVisible is set
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set 
            {
                if (_visible != value)
                {
                    if (!AlwaysVisible)
                    {
                        // The field is stored before Width is set, so the Visible assignment
                        // inside the Width setter already matches and returns. Hiding a 250-wide
                        // column stores width 0, so showing it again gives 300, not 250.
                        _visible = value;
                        this.Width = !_visible ? TableColumnInfos.HIDE_COLUMN_WIDTH : _width > 0 ? _width : TableColumnInfos.DEFAULT_COLUMN_WIDTH;
                    }
                    else
                    {
                        // Hiding is refused and the width is kept. A Width of 0 set under
                        // AlwaysVisible is still stored while Visible stays true.
                        _visible = true;
                    }
                    this.OnPropertyChanged("Visible");

                }
            }
        }

        private int _visibleIndex;
        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set
            {
                if (_visibleIndex != value)
                {
                    _visibleIndex = value;
                    OnPropertyChanged("VisibleIndex");

                }
            }
        }

        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
