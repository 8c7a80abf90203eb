/*
 * Holds the icon chosen for one door state of an access point, along with the localized name of
 * that state. The constructor fixes the state and picks its display text. The icon lives in a WPF
 * dependency property, and the property's change callback turns every change into a plain Changed
 * event, so an owner can listen without binding to the property.
 */
namespace SolneDor.ConfigurationUI
{
    using SolneDor.BusinessLogic;
    using SolneDor.ImageResources;
    using SolneDor.TextResources;
    using System;
    using System.Windows;
    
    public class AccessPointStatusIconViewModel : DependencyObject
    {
        /// <summary>
        /// The default is null, meaning no icon has been picked. WPF calls OnSelectedIconChanged
        /// only when the effective value actually changes, so setting the same icon again raises
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon",
                          typeof(ImageIdentifier), typeof(AccessPointStatusIconViewModel),
                          new UIPropertyMetadata(null, OnSelectedIconChanged));
        

        public event EventHandler Changed;

        /// <summary>
        /// This is static because the metadata needs one callback for all instances; the type test
        /// forwards the change to the instance that owns the value.
        /// </summary>
        private static void OnSelectedIconChanged(DependencyObject source,
                                    DependencyPropertyChangedEventArgs args)
        {
            if (source is AccessPointStatusIconViewModel)
                (source as AccessPointStatusIconViewModel).FireChanged();
        }

        public ImageIdentifier SelectedIcon
        {
            get { return (ImageIdentifier)GetValue(SelectedIconProperty); }
            set { SetValue(SelectedIconProperty, value); }
        }

        public string NameOfStatus { get; protected set; }

        /// <summary>
        /// Public mutable field. The constructor overwrites the UNKNOWN default, and callers match
        /// status rows between doors by comparing this value.
        /// </summary>
        public SiPassDoorStates DoorState = SiPassDoorStates.UNKNOWN;

        public AccessPointStatusIconViewModel(SiPassDoorStates doorState)
        {
            DoorState = doorState;
            switch (doorState)
            {
                case SiPassDoorStates.OPEN_TOO_LONG:
                    NameOfStatus = Resource1.SiPass_DoorState_OPEN_TOO_LONG;
                    break;
                case SiPassDoorStates.FORCED_OPEN:
                    NameOfStatus = Resource1.SiPass_DoorState_FORCED_OPEN;
                    break;
                case SiPassDoorStates.LOCKED:
                    NameOfStatus = Resource1.SiPass_DoorState_LOCKED;
                    break;
                case SiPassDoorStates.UNKNOWN:
                    NameOfStatus = Resource1.SiPass_DoorState_UNKNOWN;
                    break;
                case SiPassDoorStates.UNLOCKED:
                    NameOfStatus = Resource1.SiPass_DoorState_UNLOCKED;
                    break;
                case SiPassDoorStates.ALARMED:
                    NameOfStatus = Resource1.SiPass_DoorState_ALARMED;
                    break;
                case SiPassDoorStates.TAMPERED:
                    NameOfStatus = Resource1.SiPass_DoorState_TAMPERED;
                    break;
                // Values not named above get the UNKNOWN text, so the constructor always assigns
                // NameOfStatus.
                default:
                    NameOfStatus = Resource1.SiPass_DoorState_UNKNOWN;
                    break;
            }
        }

        private void FireChanged()
        {
            if (Changed != null)
            {
                Changed(this, new EventArgs());
            }
        }


    }

}
