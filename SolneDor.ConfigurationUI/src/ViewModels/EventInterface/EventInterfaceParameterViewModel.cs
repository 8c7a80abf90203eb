/*
 * Holds one named parameter of an event interface as a bindable value. Name and IsPassword are
 * fixed at construction. Value raises PropertyChanged on every assignment, even when the same
 * value is assigned again.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class EventInterfaceParameterViewModel : INotifyPropertyChanged
    {
        #region EVENTS

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion EVENTS

        #region MEMBERS

        private string _value;

        #endregion MEMBERS

        #region CONSTRUCTORS

        public EventInterfaceParameterViewModel(string name, string value, bool isPassword)
        {
            Name = name;
            // Going through the setter raises PropertyChanged, but no handler can be attached yet
            // while the constructor runs.
            Value = value;
            IsPassword = isPassword;
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        public string Name { get; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public bool IsPassword { get; }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// When no name is passed, CallerMemberName fills in the name of the calling member.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion METHODS
    }
}
