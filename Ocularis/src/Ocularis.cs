/*
 * Declares two callback delegate types for status and event notifications.
 */
using OcularisNet;
namespace Ocularis
{
    public delegate void SystemStatusChangedDelegate(ISystemStatus status);
    /// <summary>
    /// Events arrive as object, so handlers must cast them themselves.
    /// </summary>
    public delegate void OnEventReceivedDelegate(object evt);
}
