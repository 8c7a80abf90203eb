// Stand-in for the types that DevExpress.Xpf.Grid.Core shares between the grid and the tree list and that 061 names:
// a column's width, the selection mode, the row double-click event and the element a detail grid is made from. The
// controls that use them are in DevExpress.Xpf.Grid.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public enum GridColumnUnitType { Pixel, Star }

    public struct GridColumnWidth
    {
        internal readonly double Value;
        internal readonly GridColumnUnitType UnitType;

        public GridColumnWidth(double value, GridColumnUnitType type)
        {
            Value = value;
            UnitType = type;
        }
    }

    // None is the default; 061's merged alarm and system list asks for Row.
    public enum MultiSelectMode { None, Row }

    public class RowDoubleClickEventArgs : EventArgs
    {
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
}

namespace DevExpress.Xpf.Grid.Native
{
    // What a detail grid is made from (061's SimpleGridControl passes it to the base constructor).
    public interface IDataControlOriginationElement
    {
    }
}
