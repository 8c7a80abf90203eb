using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    // The children that the video pages create when a device's definition asks for more than the entity holds: the
    // same entities, names and numbers as the add-hardware helper gives a new device, added through the page's
    // AddMissingChild (core, edited entity and original copy).

    public partial class VSManipulationConfigPageViewModel
    {
        /// <summary>
        /// Gives each source whose device can detect tampering its tampering trigger, where it has none.
        /// </summary>
        private void GenerateMissingTamperingTriggers()
        {
            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                if (VideoSource.DeviceDefinitions[i].MiscVideoServerCapabilities.CanDetectTampering
                    && !VideoSource.VideoSources[i].Children.Exists(c => c is Tampering))
                {
                    AddMissingChild(id => new Tampering(id, "Tampering"), VideoSource.VideoSources[i], VideoSource.OriginalVideoSources[i]);
                }
            }
        }

        /// <summary>
        /// Gives each source whose device can detect video loss its video loss trigger, where it has none.
        /// </summary>
        private void GenerateMissingVideoLossTriggers()
        {
            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                if (VideoSource.DeviceDefinitions[i].MiscVideoServerCapabilities.CanDetectVideoloss
                    && !VideoSource.VideoSources[i].Children.Exists(c => c is VideoLoss))
                {
                    AddMissingChild(id => new VideoLoss(id, "Videoloss"), VideoSource.VideoSources[i], VideoSource.OriginalVideoSources[i]);
                }
            }
        }
    }

    public partial class VSHDMotionDetectionViewModel
    {
        /// <summary>
        /// Creates the hardware motion detection inputs numbered first to last (disabled) on the source at the index.
        /// </summary>
        private Error CreateHDMotionDetectionInputEntities(int videoSourceIndex, int first, int last)
        {
            for (int number = first; number <= last; number++)
            {
                int inputNumber = number;
                Error error = AddMissingChild(id => new HWMotionDetectionInput(id, string.Format("{0} {1}", Resource1.Hardware_HardwareMotionDetectionInput, inputNumber)) { Enabled = false, InputNumber = inputNumber },
                    MultiVideoSource.VideoSources[videoSourceIndex], MultiVideoSource.OriginalVideoSources[videoSourceIndex]);
                if (error != Error.OK)
                {
                    return error;
                }
            }
            return Error.OK;
        }
    }

    public partial class VSrvDigitalInputConfigPageViewModel
    {
        private Error CreateInputHighEntities(int serverIndex, int first, int last)
        {
            return CreateInputs(serverIndex, first, last, (id, number) => new DigitalInputHigh(id, Resource1.Hardware_DigitalInput_High + " " + number) { InputNumber = number, Enabled = false });
        }

        private Error CreateInputLowEntities(int serverIndex, int first, int last)
        {
            return CreateInputs(serverIndex, first, last, (id, number) => new DigitalInputLow(id, Resource1.Hardware_DigitalInput_Low + " " + number) { InputNumber = number, Enabled = false });
        }

        /// <summary>
        /// Creates the inputs numbered first to last on the server at the index.
        /// </summary>
        private Error CreateInputs(int serverIndex, int first, int last, Func<long, int, HeavyweightEntity> create)
        {
            for (int number = first; number <= last; number++)
            {
                int inputNumber = number;
                Error error = AddMissingChild(id => create(id, inputNumber), VideoServer.VideoServers[serverIndex], VideoServer.OriginalVideoServers[serverIndex]);
                if (error != Error.OK)
                {
                    return error;
                }
            }
            return Error.OK;
        }
    }

    public partial class VSrvDigitalOutputConfigPageViewModel
    {
        private Error CreateOutputHighEntities(int serverIndex, int first, int last)
        {
            return CreateOutputs(serverIndex, first, last, (id, number) => new DigitalOutputHigh(id, Resource1.Hardware_DigitalOutput_High + " " + number) { OutputNumber = number, Enabled = false });
        }

        private Error CreateOutputLowEntities(int serverIndex, int first, int last)
        {
            return CreateOutputs(serverIndex, first, last, (id, number) => new DigitalOutputLow(id, Resource1.Hardware_DigitalOutput_Low + " " + number) { OutputNumber = number, Enabled = false });
        }

        /// <summary>
        /// Creates the outputs numbered first to last on the server at the index.
        /// </summary>
        private Error CreateOutputs(int serverIndex, int first, int last, Func<long, int, HeavyweightEntity> create)
        {
            for (int number = first; number <= last; number++)
            {
                int outputNumber = number;
                Error error = AddMissingChild(id => create(id, outputNumber), VideoServer.VideoServers[serverIndex], VideoServer.OriginalVideoServers[serverIndex]);
                if (error != Error.OK)
                {
                    return error;
                }
            }
            return Error.OK;
        }
    }
}
