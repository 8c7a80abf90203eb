/*
 * Forwards a heavyweight event to one receiver at a time and keeps any exception that receiver
 * throws from reaching the caller. Receivers are an installation's alarm, personal-layer,
 * authorization or license agent, the installation manager's alarm or patrol manager, or an entity
 * agent passed in. Every method has the same shape: it gets the receiver through the
 * InstallationManager singleton or takes it as an argument, calls its OnHeavyweightEventReceived
 * inside a try block, and logs any caught exception as an error with the event and exception text.
 * The class keeps no state besides its logger, so the methods can be called in any order.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Helpers Class which calls agents OnHeavyweightEventReceived methods that
    /// are currently disabled in out' HeavyweightEventRouter.
    /// </summary>
    class AgentInformer
    {
        private static readonly ILogger Log =
            LoggerFactory.GetLogger(typeof(AgentInformer));

        /// <summary>
        /// The installation is looked up by the installationID argument, not by evt.InstallationID,
        /// so the caller chooses which installation's alarm agent gets the event.
        /// </summary>
        internal void InformAlarmAgent(Guid installationID, HeavyweightEvent evt)
        {
            //if not exist not responsible 
            InstallationFacade installation =
                InstallationManager.GetInstance().GetInstallation(installationID);
            // Only the delivery is inside the try block. If the lookup above yields null, the
            // member access here throws, and that exception is caught and logged like a receiver
            // exception.
            try
            {
                installation.AlarmAgent.OnHeavyweightEventReceived(evt);
            }
            catch (Exception ex)
            {
                Log.Error("InformAlarmAgent", String.Format(
                    "Exception calling AlarmAgent.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }
        }

        internal void InformAlarmManager(HeavyweightEvent evt)
        {
            // The manager is read outside the try block, so an exception while getting it reaches
            // the caller; only the handler call itself is guarded.
            AlarmManager mgr = InstallationManager.GetInstance().AlarmManager;
            try
            {
                mgr.OnHeavyweightEventReceived(evt);
            }
            catch (Exception ex)
            {
                Log.Error("InformAlarmManager", String.Format(
                    "Exception calling AlarmManager.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }
        }

        internal void InformPatrolManager(HeavyweightEvent evt)
        {
            IPatrolManager mgr = InstallationManager.GetInstance().PatrolManager;
            try
            {
                mgr.OnHeavyweightEventReceived(evt);
            }
            catch (Exception ex)
            {
                Log.Error("InformPatrolManager", String.Format(
                    "Exception calling PatrolManager.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }
        }

        /// <summary>
        /// Unlike the other installation-scoped methods, this one takes the target installation
        /// from the event's own InstallationID.
        /// </summary>
        internal void InformPersonalLayerAgent(HeavyweightEvent evt)
        {
            //if not exist not responsible 
            InstallationFacade installation =
                InstallationManager.GetInstance().GetInstallation(evt.InstallationID);
            try
            {
                installation.PersonalLayerAgent.OnHeavyweightEventReceived(evt);
            }
            catch (Exception ex)
            {
                Log.Error("InformPersonalLayerAgent", String.Format(
                    "Exception calling AlarmAgent.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }


        }

        /// <summary>
        /// The state object is passed unchanged to the authorization agent's handler; this class
        /// never reads it.
        /// </summary>
        internal void InformAuthorizationAgent(Guid installationID, HeavyweightEvent evt, object state)
        {
            //if not exist not responsible 
            InstallationFacade installation =
                InstallationManager.GetInstance().GetInstallation(installationID);
            try
            {
                installation.AuthAgent.OnHeavyweightEventReceived(evt, state);
            }
            catch (Exception ex)
            {
                Log.Error("InformAuthorizationAgent", String.Format(
                    "Exception calling IAuthorizationAgent.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }
        }

        internal void InformLicenseAgent(Guid installationID, HeavyweightEvent evt)
        {
            //if not exist not responsible 
            InstallationFacade installation =
                InstallationManager.GetInstance().GetInstallation(installationID);
            try
            {
                installation.LicenseAgent.OnHeavyweightEventReceived(evt);
            }
            catch (Exception ex)
            {
                Log.Error("InformLicenseAgent", String.Format(
                    "Exception calling LicenseAgent.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }
        }

        /// <summary>
        /// The caller supplies the agent, so there is no installation lookup. A null agent raises
        /// an exception here that is caught and logged.
        /// </summary>
        internal void InformEntityAgent(IEntityAgent entityAgent, HeavyweightEvent evt)
        {
            try
            {
                entityAgent.OnHeavyweightEventReceived(evt);
            }
            catch (Exception ex)
            {
                Log.Error("InformEntityAgent", String.Format(
                    "Exception calling entityAgent.OnHeavyweightEventReceived with {0}: {1}", evt, ex));
            }
        }
    }
}
