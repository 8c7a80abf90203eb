/*
 * Static helpers that copy settings from a VCA API channel entity onto an external API channel:
 * generic parameters, the external service host and port, and credentials. Each helper catches any
 * exception from the channel call and logs it with the channel's name, ID and the exception
 * message. Each returns true when it failed and false when it succeeded, so the return value is an
 * error flag. The helpers share no state except the logger, and the shown code requires no order
 * between them.
 */
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using System;
using System.Linq;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public static class SaiHelper
    {
        /// <summary>
        /// The logger is shared by all helpers. Every log call passes the helper's own method name
        /// as its first argument.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SaiHelper));

        #region ExternalApiChannel

        /// <summary>
        /// Returns true if setting the parameters threw, otherwise false. Unlike the other two
        /// helpers, it writes no log entry when it succeeds.
        /// </summary>
        internal static bool SetGenericParametersOnExternalApiChannel(Channel externalApiChannel, VcaApiChannelEntity apiChannelEntity)
        {
            try
            {
                // Each pair is copied into a new string tuple before being handed to the channel.
                // An exception raised here, including one from a null parameter list, ends in the
                // catch block below.
                externalApiChannel.SetGenericParameters(apiChannelEntity.GenericParameters.ConvertAll(generic => new Tuple<string, string>(generic.Item1, generic.Item2)));
            }
            catch (Exception ex)
            {
                Log.Error("SetGenericParametersOnExternalApiChannel", string.Format("Failed to set generic parameters parameters for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, ex.Message));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the channel call threw, otherwise false.
        /// </summary>
        internal static bool SetExternalApiChannelServiceParameters(VcaApiChannelEntity apiChannelEntity, Channel externalApiChannel)
        {
            try
            {
                if (apiChannelEntity.UseExternalService)
                {
                    externalApiChannel.SetExternalServiceParameters(apiChannelEntity.ExternalServiceHostnameOrIP, apiChannelEntity.ExternalServicePort);
                    Log.Info("SetExternalApiChannelServiceParameters", string.Format("External service parameters from channel with name {0} and ID {1} have been set successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                }
                else
                {
                    // When the entity does not use an external service, an empty host and port -1
                    // are written to the channel. This clears any earlier values instead of
                    // leaving them in place.
                    externalApiChannel.SetExternalServiceParameters(string.Empty, -1);
                    Log.Info("SetExternalApiChannelServiceParameters", string.Format("External service parameters from channel with name {0} and ID {1} have been reset successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                }
            }
            catch (Exception ex)
            {
                Log.Error("SetExternalApiChannelServiceParameters", string.Format("Failed to set external service parameters for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, ex.Message));
                return true;
            }
            return false;
        }

        /// <summary>
        /// The module flag takes priority. When it is set, the runtime's username and password are
        /// used and the entity's own UseAuthentication setting is never checked.
        /// </summary>
        internal static bool SetCredentialsOnExternalApiChannel(VcaApiChannelEntity apiChannelEntity, Channel externalApiChannel, RuntimeVcaApi runtime)
        {
            if (apiChannelEntity.UseAuthenticationParametersFromModule)
            {
                try
                {
                    externalApiChannel.SetCredentials(runtime.Username, runtime.Password);
                    Log.Info("SetCredentialsOnExternalApiChannel", string.Format("Credentials used from module for channel with name {0} and ID {1} have been set successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                }
                catch (Exception ex)
                {
                    Log.Error("SetCredentialsOnExternalApiChannel", string.Format("Failed to set credentials for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, ex.Message));
                    return true;
                }
            }
            else
            {
                try
                {
                    // This branch runs only when the module flag is off. Here the entity's own
                    // flag decides whether its credentials are applied or cleared.
                    if (apiChannelEntity.UseAuthentication)
                    {
                        externalApiChannel.SetCredentials(apiChannelEntity.Username, apiChannelEntity.Password);
                        Log.Info("SetCredentialsOnExternalApiChannel", string.Format("Credentials used from channel with name {0} and ID {1} have been set successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                    }
                    else
                    {
                        // Empty strings for both username and password clear any credentials set
                        // earlier.
                        externalApiChannel.SetCredentials(string.Empty, string.Empty);
                        Log.Info("SetCredentialsOnExternalApiChannel", string.Format("Credentials used from channel with name {0} and ID {1} have been reset successfully.", apiChannelEntity.Name, apiChannelEntity.ID));
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("SetCredentialsOnExternalApiChannel", string.Format("Failed to set credentials for channel with name {0} and ID {1} with error: {2}.", apiChannelEntity.Name, apiChannelEntity.ID, ex.Message));
                    return true;
                }
            }
            // Reached only when no channel call threw, so false here means success.
            return false;
        }

        #endregion ExternalApiChannel
    }
}
