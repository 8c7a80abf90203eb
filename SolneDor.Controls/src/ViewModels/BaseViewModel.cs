/*
 * Base for view models that raise PropertyChanged through SetProperty, which stores a new value
 * and notifies only when it differs from the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolneDor.Controls.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Static object.Equals handles nulls; an equal value leaves storage untouched and
            // raises nothing.
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
