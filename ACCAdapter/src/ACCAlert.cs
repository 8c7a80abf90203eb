/*
 * Exposes an alert event through the COM-visible IAlert interface.
 */
using Ocularis;

namespace ACCAdapter
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class ACCAlert : IAlert
    {
        public event AlertReceived OnAlertReceived; //never called
    }
}
