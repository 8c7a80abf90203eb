/*
 * Checks whether recording on motion has any active motion source. MotionDetectionDataValid asks
 * CheckMDActivationState for two flags. That method scans the children of the configured video
 * sources and video servers for enabled hardware motion inputs, Onvif event inputs that record on
 * motion, and smart motion detection channels. The file also declares a marshalled lens
 * description struct and a constructor that stores the entity agent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.ImageResources;
using SolneDor;
using SolneDor.TextResources;
using static SolneDor.ConfigurationUI.ViewModels.Video.MultiVideoSourceConfigurationImpl;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(MultiVideoSourceConfigurationImpl));

        private static List<DewarpingLense> IMMERVISIONLENSES = null;

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declared order with no padding. Both
        /// strings still marshal as LPStr pointers, because the field attributes set that in spite
        /// of CharSet.Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct LensDescription
        {
            [MarshalAsAttribute(UnmanagedType.LPStr)] public String RPL;
            [MarshalAsAttribute(UnmanagedType.LPStr)] public String Name;

            public override String ToString()
            {
                // For example, Name "A" and RPL "B" give "A - B".
                return Name + " - " + RPL;
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, then stores the given agent.
        /// </summary>
        public MultiVideoSourceConfigurationImpl(IEntityAgent entityAgent):this()
        {
            _configModeEntityAgentProperty = entityAgent;
        }

        public DataValidResult MotionDetectionDataValid()
        {
            Boolean hwmdActive;
            Boolean smdActive;
            CheckMDActivationState(out hwmdActive, out smdActive);

            // Fails only when the source is enabled, record on motion is on and neither flag is
            // set. For example, if the only motion child is a disabled smart channel, this returns
            // the warning. A disabled source always passes.
            if (Enabled.Value && RecordOnMotionEnabled.Value && !(hwmdActive || smdActive))
            {
                return new DataValidResult(false, Resource1.RecordOnMotion_Warning_NoMD_Activated);
            }

            return new DataValidResult(true);

        }

        public void CheckMDActivationState(out Boolean hwmdActive, out Boolean smdActive)
        {
            // Both flags start false and are only ever set to true, so one matching child is
            // enough. With no agent both stay false, and validation then fails whenever record on
            // motion is on.
            hwmdActive = false;
            smdActive = false;
            if (ConfigModeEntityAgent != null)
            {
                //search for MD active in children of the Video Source
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // third parties
                    foreach (HeavyweightEntity child in videoSource.Children)
                    {
                        //hwmotiondetection
                        if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.tHWMotionDetectionInput, child.Type))
                        {
                            // The type check goes through the agent, and the as-cast with its null
                            // check skips children of that type that are not this class.
                            HWMotionDetectionInput hwmd = child as HWMotionDetectionInput;
                            if (hwmd != null && hwmd.Enabled)
                            {
                                hwmdActive = true;
                            }
                        }

                        //Onvif Event trigger input
                        if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.tOVA_DigitalInput, child.Type))
                        {
                            GenericEventTriggerInput onvifDInput = child as GenericEventTriggerInput;
                            // An event input counts as hardware motion detection only when
                            // RecordOnMotion is also set.
                            if (onvifDInput != null && onvifDInput.Enabled && onvifDInput.RecordOnMotion)
                            {
                                hwmdActive = true;
                            }
                        }

                        //smart motion detection
                        if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.tMD_Channel, child.Type))
                        {
                            VideoAnalysisMotionDetectionChannel vamd = child as VideoAnalysisMotionDetectionChannel;
                            // A smart channel counts only when it is enabled and
                            // PerformMotiondetection is set.
                            if (vamd != null && vamd.Enabled && vamd.PerformMotiondetection)
                            {
                                smdActive = true;
                            }
                        }
                    }
                }

                // Video servers are checked only for event inputs; hardware and smart motion
                // children under a server are not counted.
                foreach (VideoServerEntity videoServer in VideoServers)
                {
                    // OVA
                    foreach (HeavyweightEntity child in videoServer.Children)
                    {
                        //Onvif Event trigger input
                        if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.tOVA_DigitalInput, child.Type))
                        {
                            GenericEventTriggerInput onvifDInput = child as GenericEventTriggerInput;
                            if (onvifDInput != null && onvifDInput.Enabled && onvifDInput.RecordOnMotion)
                            {
                                hwmdActive = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
