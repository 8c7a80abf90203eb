/*
 * Wraps one EventFields reference: myEventField reads and writes it, while Values only reads the
 * same one.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace WindowsFormsApplication1
{
    public class DragObject
    {
        private EventFields _EventFields=null;
        public EventFields myEventField
        {
            get { return _EventFields; }
            set { _EventFields = value; }
        }
        public EventFields Values { get { return _EventFields; } }

    }
}
