using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Lanratra.Analytics.Contract.Interfaces
{
    /// <summary>
    /// This class defines back-end behaviour.
    /// Your Analytics plugin's back-end must implement and export this class as a COM object in order to integrate
    /// into Panorama or Lanratra STUDIO.
    /// </summary>
    public abstract class Channel : IDisposable
    {
        /// <summary>
        /// Sets the number of credentials that are stored for this Analytics back-end. 
        /// Note that some back-ends may require additional hosts or further credentials. 
        /// Still, all ActiveChannel instances must use this function to provide at least basic login 
        /// information that should be used for the external license server.
        /// This function can be called multiple times, e.g. at first startup, then at every reconfiguration 
        /// of the back-end.
        /// </summary>
        /// <param name="username">The to-be-used username.</param>
        /// <param name="password">The to-be-used password.</param>
        public abstract void SetCredentials(string username, string password);

        /// <summary>Provide the host and port of the external service.</summary>
        public abstract void SetExternalServiceParameters(string hostOrIp, int port);

        /// <summary>
        /// The id passed here is what LprData.LaneId reports for plates seen in this lane. This
        /// base class never adds the lane to LprLanes, so GetLprLanes only sees it if the
        /// implementation adds it.
        /// </summary>
        public abstract LprLane CreateLprLane(string id, string name, Rect area, bool enabled);

        /// <summary>
        /// The base class holds only lists and delegates and has nothing of its own to release.
        /// Each implementation disposes its own resources.
        /// </summary>
        public abstract void Dispose();

        /// <summary>Return Error Representation of Error Number</summary>
        /// <param name="errorNumber">Error Number</param>
        /// <returns>Error Representation</returns>
        public abstract string GetErrorDescription(int errorNumber);

        /// <summary>
        /// The name that is currently displayed to the user, can be changed by the user at any time.
        /// </summary>
        public string Name { get; set; }

        /// <summary>Whether this channel is processing data.</summary>
        public virtual bool Enabled { get; set; } = false;

        /// <summary>
        /// Each <c>Channel</c> is associated with a video stream that it gets to analyze data from. Ids are unique
        /// and -1 corresponds to "no stream".
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// This property will always be set to the value that was given in the <c>Device</c>'s
        /// <c>CreateNewChannel</c> method.
        /// </summary>
        public string ThirdPartyId { get; set; }

        /// <summary>
        /// The channel's state helps Lanratra STUDIO to understand whether the connection to the camera is working well
        /// and whether the camera is properly configured and looks at the right position.
        /// </summary>
        public ChannelState ChannelState { get; protected set; }

        /// <summary>All rules, both currently enabled as well as not.</summary>
        protected List<Rule> Rules { get; set; } = new List<Rule>();

        /// <summary>All LprLanes, both currently enabled as well as not.</summary>
        protected List<LprLane> LprLanes { get; set; } = new List<LprLane>();

        /// <summary>Parameters specified with SetGenericParameters.</summary>
        protected List<Tuple<string, string>> GenericParameters { get; set; }

        /// <summary>Every back-end can only analyze image streams of specific dimensions, either because of license
        /// limitations or because it can only return results at a specific scale. Must be corrected in every Init.</summary>
        public Tuple<int, int> MinMaxFrameWidth { get; protected set; }
        /// <summary>Every back-end can only analyze image streams of specific dimensions, either because of license
        /// limitations or because it can only return results at a specific scale. Must be corrected in every Init.</summary>
        public Tuple<int, int> MinMaxFrameHeight { get; protected set; }

        /// <summary>Every channel can only handle image streams up to or over a specific framerate, 
        /// either because of license limitations or because its detection algorithm is not real-time-ready.</summary>
        public Tuple<uint, uint> MinMaxMilliFramesPerSecond { get; protected set; }

        /// <summary>
        /// Triggered whenever a rule has been fired.
        /// The <c>Alert</c> contains all necessary information about this event.
        /// </summary>
        public EventHandler<Alert> AlertOccurred { get; set; }

        /// <summary>
        /// This event's delegate can be called to mark a change of the Channel's state (bad signal, wrong view, etc.)
        /// </summary>
        public EventHandler<ChannelState> ChannelStateChanged { get; set; }

        /// <summary>
        /// Any Communication with the External Licence Service.
        /// {<c>int</c>i} Error Code
        /// </summary>
        /// <remarks>
        /// This Event is trigger only for Current Connection Status for Changing from not <c>Enums.ExtErrors.OK</c> to <c>Enums.ExtErrors.OK</c> or 
        /// vice versa.
        /// This Guarantee that User will be notified for the Current Error state <c>Enums.ExtErrors.OK</c> or <c>!Enums.ExtErrors.OK</c>, because
        /// in Background License Update could Change Current Connection Status so fast that User will be able to see it.
        /// </remarks>
        public EventHandler<int> ErrorOccured { get; set; }

        /// <summary>Triggered if this Channel has <c>Enabled</c> and has calculated
        /// <c>ObjectTrackingData</c> for the latest frame.</summary>
        public EventHandler<MetaData<ObjectTrackingData>> MetaDataAvailable { get; set; }

        /// <summary>Triggered if this Channel has <c>Enabled</c> and has calculated
        /// <c>LprData</c> for the latest frame.</summary>
        public EventHandler<MetaData<LprData>> LprMetaDataAvailable { get; set; }
        /// <summary>
        /// This event's delegate must be called if your back-end is configured and a property has changed
        /// independently of calls from Lanratra STUDIO. This can happen if you have an own GUI in Windows
        /// that allows the user to edit the back-end knowingly. Lanratra analytics components have no UI
        /// themselves and can only change e.g. the <c>Enabled</c> state from within Panorama or
        /// within STUDIO pressing of the F7 key.
        /// </summary>
        public EventHandler ChannelChanged { get; set; }


        /// <summary>Overridable way to access rules.</summary>
        /// <returns>By default, returns the currently known rules.</returns>
        public virtual IEnumerable<Rule> GetRules() => Rules;

        /// <summary>
        /// This returns the live protected list, not a snapshot. Adding or removing lanes while a
        /// caller enumerates it throws InvalidOperationException.
        /// </summary>
        public virtual IEnumerable<LprLane> GetLprLanes() => LprLanes;

        /// <summary>
        /// Most back-ends will assign ids to Rules that they create,
        /// which will trigger <c>Alert</c>s to include their Rule's id.
        /// In order for Lanratra STUDIO to understand to which rule the other party refers,
        /// this mapping must be communicated to Lanratra STUDIO.
        /// </summary>
        /// <param name="ruleThirdPartyId">The string that was given in the <c>Rule</c>'s ThirdPartyId property
        /// in order to identify the <c>Rule</c> until this function is called.
        /// </param>
        /// <param name="lanratraId">
        /// The id that the back-end will assign to this <c>Rule</c>,
        /// which will be used by Lanratra STUDIO.
        /// </param>
        public virtual void SetLanratraRuleId(string ruleThirdPartyId, long lanratraId)
        {
            // The lookup goes through the overridable GetRules, so overrides decide which rules
            // are searched. Comparison is ordinal string equality, and only the first match is
            // used.
            Rule rule = GetRules().FirstOrDefault(r => r.ThirdPartyId == ruleThirdPartyId);
            // An unknown ThirdPartyId is ignored silently: no exception is thrown and no rule
            // changes.
            if (rule != null)
            {
                // Rule is a reference type, so this updates the object inside the rule collection
                // itself, with no reassignment needed.
                rule.Id = lanratraId;
            }
        }

        /// <summary>
        /// Provides username and password for the License Authentification.
        /// </summary>
        public virtual void SetGenericParameters(IEnumerable<Tuple<string, string>> parameters)
        {
            // ToList takes a snapshot, so later changes to the caller's sequence are not seen.
            // Each call replaces the earlier parameters instead of merging them. A null argument
            // throws ArgumentNullException. Until the first call, GenericParameters stays null.
            GenericParameters = parameters.ToList();
        }
    }
}
