/*
 * Runs one-shot commands against the control panel that owns an entity. Each public method finds
 * the panel by walking up the entity's logical parents, then creates an SPCAgent for it. It runs
 * one command on that agent and disposes it, so no proxy is kept between calls. When the entity or
 * its panel can't be found, the result stays Error.Unknown. When the panel is found but no proxy
 * can be built, the result is the agent's InvalidOperation error.
 */
using System;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public static class SPCHelper
    {
        /************************************************************************/
        /* public                                                               */
        /************************************************************************/
        #region public methods

        /// <summary>
        /// Sets the state of the alarm panel.
        /// </summary>
        /// <param name="installationID">The installation ID.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <param name="newState">The new state.</param>
        /// <returns></returns>
        public static Error SetState(Guid installationID, long entityID, int newState)
        {
            Error err = Error.Unknown;
            SPCAgent spc = CreateAgent(installationID, entityID);
            if (spc != null)
            {
                // The caller's entityID is the command target, while the agent itself connects to
                // the control panel found above it.
                err = spc.SetState(entityID, newState);
                spc.Dispose();
            }

            return err;
        }

        /// <summary>
        /// Resets all alarms of the alarm panel.
        /// </summary>
        /// <param name="installationID">The installation ID.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <returns></returns>
        public static Error ResetAllAlarms(Guid installationID, long entityID)
        {
            Error err = Error.Unknown;
            SPCAgent spc = CreateAgent(installationID, entityID);
            if (spc != null)
            {
                // Same pattern as SetState: one agent per call, disposed right after the single
                // command.
                err = spc.ResetAllAlarms();
                spc.Dispose();
            }

            return err;
        }

        #endregion

        /************************************************************************/
        /* private                                                              */
        /************************************************************************/

        private static SPCAgent CreateAgent(Guid installationID, long entityID)
        {
            // A null result means the entity is unknown in that installation, and both public
            // methods then return Error.Unknown.
            var entity = InstallationManager.GetLightweightEntity(installationID, entityID);
            if (entity == null)
            {
                return null;
            }

            var parent = entity;
            SPCAgent agent = null;
            // The entity itself is tested first, so passing a control panel's ID gives an agent
            // for that panel. For an entity whose logical parent is a control panel, the first
            // pass fails the type test and the second pass matches the parent. If no ancestor
            // matches, the loop ends on a null parent and null is returned.
            while (parent != null)
            {
                if (parent.IsEqualOrSubtypeOf(EntityType.ControlPanel))
                {
                    // The agent takes the installation ID and ID of the matched panel, not the
                    // values passed in.
                    agent = new SPCAgent(parent.InstallationID, parent.ID);
                    break;
                }

                parent = parent.GetLogicalParent();
            }

            return agent;
        }
    }
}
