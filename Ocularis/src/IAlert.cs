using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Authentication method used to connect.
    /// </summary>
    [ComVisible(true)]
    public enum Authentication
    {
        /// <summary>
        /// NONE is 0, so an unassigned Authentication field reads as NONE.
        /// </summary>
        NONE,             // unknown authentication method
        BASIC,            // basic authentication warranting sending username and password in every HTTP request in plain text
        WINDOWS,          // Windows authentication warranting sending username and password securely using Windows Communication Foundation
        WINDOWS_CURRENT_USER,    // Using current Windows user. No username and password is requested
        // the adapters' spellings of the same methods
        Basic = BASIC, NTLM = WINDOWS, Windows = WINDOWS, Native = BASIC, WindowsOrNative = WINDOWS,
        windows = WINDOWS, WindowsPass = WINDOWS
    };

    /// <summary>
    /// Generic interface handling received alerts.
    /// </summary>
    /// <param name="alert">Alert that is received. Specific interface must be queried to obtain more information (like IAgentVIAlert).</param>
    public delegate void AlertReceived(IAlert alert);
    
    /// <summary>
    /// Alert category associated with the alert.
    /// </summary>
    public enum AlertCategory
    {
        /// <summary>
        /// Values are positional from 0, so DETECTION is the default category; inserting entries
        /// renumbers the rest.
        /// </summary>
        DETECTION,
        STATUS_INFORMATION,
        ERROR,
        TRIGGER,
        // the adapters' spellings: connection and system alerts are status information
        UNKNOWN = DETECTION, SYSTEM = STATUS_INFORMATION, Connections = STATUS_INFORMATION, AdministrativeCategory = TRIGGER,
        acFault = ERROR, Manual = TRIGGER, OutputAlert = TRIGGER
    }

    /// <summary>
    /// This interface is implemented by objects that retrieves status events and generates event alerts.
    /// </summary>
    [ComVisible(true)]
    public interface IAlert : IDevice, IBrowseable
    {
        /// <summary>
        /// This event is called by the alert when alert is triggered.
        /// </summary>
        event AlertReceived OnAlertReceived;
            /// <summary>
        /// Determines that alert events are asynchronous.
        /// </summary>
        bool IsRealtime();

        /// <summary>
        /// Returns the alert category associated with the alert.
        /// </summary>
        [ComVisible(false)]
        AlertCategory GetAlertCategory();

        /// <summary>
        /// Determines if the alert contains historical triggers.
        /// </summary>
        /// <returns>True when historical retrieval is supported.</returns>
        bool HasHistory();

        /// <summary>
        /// Manually trigger a trigger if the trigger is a manul trigger.
        /// </summary>
        void Trigger();

        /// <summary>
        /// Checks if the alert is a manual trigger.
        /// </summary>
        /// <returns>true if manual triggering is supported.</returns>
        bool IsManual();

        /// <summary>
        /// Retrieves historical alerts from server based on the arguments.  
        /// </summary>
        /// <param name="dtStart">Start timestamp of list of alerts</param>
        /// <param name="dtStop">End timestamp of list of alerts.</param>
        /// <param name="iMaxEvents">Maximum number of events to return.</param>
        /// <exception cref="NotSupportedException">alert does not contain historical triggers.</exception>
        [ComVisible(false)]
        IEnumerable<DateTime> GetHistory(DateTime dtStart, DateTime dtStop, int iMaxEvents);
    }

    /// <summary>
    /// Separate from IAlert, so an alert class must implement both; the object result reaches COM
    /// callers as a VARIANT.
    /// </summary>
    [ComVisible(true)]
    public interface IAlert2
    {
        /// <summary>
        /// When unmanaged COM caller has established a connection to IAlert, IAlert2 will allow the unmanaged caller to retrieve an event
        /// for any given timestamp.
        /// </summary>
        object GetAlertData();
    }
}
