/*
 * Ties a joystick button action to a display mode by storing the mode in the inherited Type, so
 * the DisplayMode property is a two-way mapping over four mode action types with no field of its
 * own.
 */
namespace SolneDor.Base
{
    /// <summary>
    /// A Joystick Button for video management components that switch the display mode
    /// </summary>
    public class ChangeModeAction : JoystickButtonAction
    {
        /// <summary>
        /// Creates a new ChangeMode Action
        /// </summary>
        public ChangeModeAction() 
        {
            // Each instance is put in the ChangeMode category as soon as it is created.
            Category = JoystickButtonActionCategory.ChangeMode;
        }

        /// <summary>
        /// Gets or Sets the Display Mode
        /// </summary>
        public DisplayMode DisplayMode
        {
            get 
            { 
                // Maps the stored action type back to a mode. For example, ModeArchive yields
                // Archive.
                switch(Type)
                {
                    case JoystickButtonActionType.ModeLive:
                        return DisplayMode.Live;
                    case JoystickButtonActionType.ModeArchive:
                        return DisplayMode.Archive;
                    case JoystickButtonActionType.ModeReport:
                        return DisplayMode.Report;
                    case JoystickButtonActionType.ModeConfiguration:
                        return DisplayMode.Configuration;
                }
                // Any Type outside the four mode values reads back as Unknown.
                return DisplayMode.Unknown;
            }
            set
            {
                // Setting Unknown, or any other unmatched value, leaves Type unchanged, so a later
                // read returns whatever was stored before.
                switch(value)
                {
                    case DisplayMode.Live:
                        Type = JoystickButtonActionType.ModeLive;
                        break;
                    case DisplayMode.Archive:
                        Type = JoystickButtonActionType.ModeArchive;
                        break;
                    case DisplayMode.Report:
                        Type = JoystickButtonActionType.ModeReport;
                        break;
                    case DisplayMode.Configuration:
                        Type = JoystickButtonActionType.ModeConfiguration;
                        break;
                }
            }
        }
    }
}
