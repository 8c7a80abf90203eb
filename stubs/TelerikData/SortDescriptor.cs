// Stand-in for Telerik's SortDescriptor (TelerikData): which property a view sorts by, and in which direction.
using System.ComponentModel;

namespace Telerik.WinControls.Data
{
    public class SortDescriptor
    {
        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }
}
