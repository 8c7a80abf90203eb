/*
 * Edits one GND input port by adding an input number, a dead time and a control character to the
 * shared port view model, and converts these to and from a GNDInput entity. FromTrigger loads an
 * entity: it maps the protocol string to an index, scales the dead time down by 1000, picks a
 * control character option and then clears IsChanged. ToTrigger does the reverse on the same
 * Trigger object and returns null if any step throws. ControlCharacterSelection and
 * ControlCharacter are kept in step, so a preset option writes its own text and option 4 leaves
 * the text for the user to enter.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;
using System;
using System.Reflection;

namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    public class GNDInputViewModel : GNDPortViewModel<GNDInput>
    {
        /// <summary>
        /// Logger tagged with this class's type, used when ToTrigger fails.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private long _deadTime;

        /// <summary>
        /// InputNumber is an alias for the base Number, and a change raises notifications under
        /// both names.
        /// </summary>
        public int InputNumber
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
        /// Gets or sets the dead time.
        /// </summary>
        /// <value>
        /// The dead time.
        /// </value>
        public long DeadTime
        {
            get
            {
                return _deadTime;
            }
            set
            {
                if (value != _deadTime)
                {
                    _deadTime = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts at -1, outside the 0–4 range, so the constructor's assignment of 0 counts as a
        /// change and runs the switch that sets ControlCharacter to "NONE".
        /// </summary>
        private int _controlCharacterSelection = -1;

        /// <summary>
        /// Gets or sets the control character selection.
        /// </summary>
        /// <value>
        /// The control character selection.
        /// </value>
        public int ControlCharacterSelection 
        {
            get
            {
                return _controlCharacterSelection;
            }
            set 
            {
                if (value != _controlCharacterSelection)
                {
                    _controlCharacterSelection = value;
                    OnPropertyChanged();
                    // ControlCharacterEnabled is derived from the selection, so its binding is
                    // refreshed here as well.
                    OnPropertyChanged(nameof(ControlCharacterEnabled));
                    // Indices 0–3 write preset texts, 4 clears the text for free entry, and any
                    // other value keeps the current text.
                    switch(ControlCharacterSelection)
                    {
                        case 0:
                            ControlCharacter = "NONE";
                            break;
                        case 1:
                            ControlCharacter = "CR";
                            break;
                        case 2:
                            ControlCharacter = "LF";
                            break;
                        case 3:
                            ControlCharacter = "CR/LF";
                            break;
                        case 4:
                            // user defined control character, entered directly in the textbox
                            ControlCharacter = string.Empty;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether the control character enabled.
        /// </summary>
        /// <value>
        /// true if control character enabled, false if not.
        /// </value>
        public bool ControlCharacterEnabled { get { return ControlCharacterSelection == 4; } }

        private string _controlCharacter = string.Empty;

        /// <summary>
        /// Gets or sets the control character.
        /// </summary>
        /// <value>
        /// The control character.
        /// </value>
        public string ControlCharacter
        {
            get
            {
                return _controlCharacter;
            }
            set
            {
                if (value != _controlCharacter)
                {
                    _controlCharacter = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GNDInputViewModel"/> class.
        /// </summary>
        public GNDInputViewModel()
            : base()
        {
            Name = Resource1.Configuration_GND_Input_NameNew;
            // New inputs default to a dead time of 50, which ToTrigger writes as 50000.
            DeadTime = 50;
            ControlCharacterSelection = 0;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GNDInputViewModel"/> class.
        /// </summary>
        /// <param name="inputNumber">The input number.</param>
        public GNDInputViewModel(int inputNumber)
            : this()
        {
            InputNumber = inputNumber;
        }
        /// <summary>
        /// from trigger.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        public override void FromTrigger(GNDInput trigger)
        {
            base.FromTrigger(trigger);

            // The base call set Trigger to this same entity, so the reads below use it.
            InputNumber = trigger.InputNumber;

            // The protocol strings map to indices 0–3, and an unknown string leaves Protocol at
            // its previous value (0 for a fresh view model). Equals is called on NetworkProtocol
            // itself, so a null value throws here.
            if (Trigger.NetworkProtocol.Equals("TCP"))
            {
                Protocol = 0;
            }
            else if (Trigger.NetworkProtocol.Equals("HTTP"))
            {
                    Protocol = 1;
            }
            else if (Trigger.NetworkProtocol.Equals("TCP (permanently)"))
            {
                    Protocol = 2;
            }
            else if (Trigger.NetworkProtocol.Equals("HTTPS"))
            {
                    Protocol = 3;
            }

            // Integer division truncates, so a stored 1500 loads as 1 and is saved back as 1000.
            DeadTime = Trigger.DeadTime / 1000;

            switch (Trigger.ControlCharacter)
            {
                case "NONE":
                    ControlCharacterSelection = 0;
                    break;
                case "CR":
                    ControlCharacterSelection = 1;
                    break;
                case "LF":
                    ControlCharacterSelection = 2;
                    break;
                case "CR/LF":
                    ControlCharacterSelection = 3;
                    break;
                // Any unrecognised text, null included, selects option 4. The selection is set
                // first because option 4 clears ControlCharacter, and only then is the stored text
                // copied in.
                default:
                    ControlCharacterSelection = 4;
                    ControlCharacter = Trigger.ControlCharacter;
                    break;
            }
            // The setters above mark IsChanged while a PropertyChanged handler is attached, so it
            // is reset to leave the loaded state unedited.
            IsChanged = false;
        }
        /// <summary>
        /// to trigger.
        /// </summary>
        /// <returns>
        /// The trigger.
        /// </returns>
        public override GNDInput ToTrigger()
        {
            try
            {
                // The base call creates an entity with ID -1 when none is loaded and copies the
                // shared port fields.
                base.ToTrigger();

                Trigger.InputNumber = InputNumber;

                // A Protocol outside 0–3 leaves the entity's NetworkProtocol unchanged.
                if (Protocol == 0)
                {
                    Trigger.NetworkProtocol = "TCP";
                }
                else if (Protocol == 1)
                {
                    Trigger.NetworkProtocol = "HTTP";
                }
                else if (Protocol == 2)
                {
                    Trigger.NetworkProtocol = "TCP (permanently)";
                }
                else if (Protocol == 3)
                {
                    Trigger.NetworkProtocol = "HTTPS";
                }

                // Scales the dead time by 1000, the inverse of FromTrigger.
                Trigger.DeadTime = DeadTime * 1000;
                Trigger.ControlCharacter = ControlCharacter;

            }
            catch (Exception ex)
            {
                // On any exception a warning is logged and null is returned, and fields assigned
                // before the throw stay on Trigger.
                Log.Warn("ToTrigger", ex.Message);
                return null;
            }

            return Trigger;
        }

    }
}
