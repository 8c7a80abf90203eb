/*
 * Edits one GND output port by adding an output number to the shared port view model and mapping
 * the entity's NetworkProtocol string to a protocol index and back. Loading and saving are not
 * symmetric. "TCP", "HTTP-GET" and "HTTPS" load as 0, 1 and 3, while saving writes "TCP" for 0,
 * "HTTP-GET" for 1 and "HTTPS" for any other index.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    public class GNDOutputViewModel : GNDPortViewModel<GNDOutput>
    {
        /// <summary>
        /// OutputNumber aliases the base Number and raises notifications under both names.
        /// </summary>
        public int OutputNumber
        {
            get
            {
                return Number;
            }
            set
            {
                if (value != Number)
                {
                    Number = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GNDOutputViewModel"/> class.
        /// </summary>
        public GNDOutputViewModel()
            : base()
        {
            Name = Resource1.Configuration_GND_Output_NameNew;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GNDOutputViewModel"/> class.
        /// </summary>
        /// <param name="outputNumber">The output number.</param>
        public GNDOutputViewModel(int outputNumber)
            : this()
        {
            OutputNumber = outputNumber;
        }

        /// <summary>
        /// from trigger.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        public override void FromTrigger(GNDOutput trigger)
        {
            base.FromTrigger(trigger);

            OutputNumber = trigger.OutputNumber;

            // Calling Equals on the literal makes a null NetworkProtocol match nothing, and any
            // unmatched string leaves Protocol unchanged.
            if ("TCP".Equals(trigger.NetworkProtocol))
            {
                Protocol = 0;
            }
            else if ("HTTP-GET".Equals(trigger.NetworkProtocol))
            {
                Protocol = 1;
            }
            else if ("HTTPS".Equals(trigger.NetworkProtocol))
            {
                Protocol = 3;
            }
            // Resets the change flag that the assignments above may have set, so the loaded state
            // counts as unedited.
            IsChanged = false;
        }

        /// <summary>
        /// to trigger.
        /// </summary>
        /// <returns>
        /// The trigger.
        /// </returns>
        public override GNDOutput ToTrigger()
        {
            base.ToTrigger();

            Trigger.OutputNumber = OutputNumber;

            if (Protocol == 0)
            {
                Trigger.NetworkProtocol = "TCP";
            }
            else if (Protocol == 1)
            {
                Trigger.NetworkProtocol = "HTTP-GET";
            }
            else
            {
                Trigger.NetworkProtocol = "HTTPS";
            }

            return Trigger;
        }
    }
}
