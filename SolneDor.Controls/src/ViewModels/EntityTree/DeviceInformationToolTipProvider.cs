using System;

using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// A <see cref="IToolTipProvider"/> which returns the device manufacturer and device name as a tooltip.
    /// </summary>
    public class DeviceInformationToolTipProvider : IToolTipProvider
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DeviceInformationToolTipProvider));

        private readonly Func<EntityType, bool, DeviceDefinition> _getDeviceDefinition;

        /// <summary>
        /// Creates a new <see cref="DeviceInformationToolTipProvider"/>.
        /// </summary>
        /// <param name="getDeviceDefinition">The function object which is called to retrieve a
        /// <see cref="DeviceDefinition"/> for a given <see cref="EntityType"/>. Defaults to using the
        /// <see cref="SolneDor.Base.Definitions"/> class to retrieve the device definition.</param>
        public DeviceInformationToolTipProvider(
            Func<EntityType, bool, DeviceDefinition> getDeviceDefinition = null)
        {
            // A null argument falls back to the shared definition lookup, so tests can inject
            // their own function.
            _getDeviceDefinition = getDeviceDefinition ?? Definitions.GetDeviceDefinition;
        }

        /// <inheritdoc/>
        public string GetToolTip(ILightweightEntity entity)
        {
            string result = string.Empty;
            if (entity != null)
            {
                try
                {
                    // Entities that are neither source, server nor camera keep a null definition
                    // and yield an empty tooltip.
                    DeviceDefinition deviceDefinition = null;
                    if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE))
                    {
                        ILightweightEntity parent = entity.GetPhysicalParentInterface();
                        if (parent != null)
                        {
                            // A video source takes the maker and model of its physical parent, so
                            // a camera without a parent gets no tooltip. The false flag is passed
                            // for sources and servers and true only for cameras.
                            deviceDefinition = _getDeviceDefinition(parent.Type, false);
                        }
                    }
                    else if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SERVER))
                    {
                        deviceDefinition = _getDeviceDefinition(entity.Type, false);
                    }
                    else if (entity.IsEqualOrSubtypeOf(EntityType.CAMERA))
                    {
                        deviceDefinition = _getDeviceDefinition(entity.Type, true);
                    }

                    if (deviceDefinition != null)
                    {
                        // The result is the manufacturer and name joined by one space, for example
                        // "Maker Model".
                        result = deviceDefinition.Manufacturer + " " + deviceDefinition.Name;
                    }
                }
                catch(Exception e)
                {
                    // Any failure while building the tooltip is only logged, and the empty string
                    // is returned instead of throwing into the tree.
                    Log.Info(nameof(GetToolTip), $"{e.GetType().Name} creating tooltip for {entity}: {e.Message} at {e.StackTrace}");
                }
            }
            return result;
        }
    }
}
