/*
 * Holds an LPR detection lane whose Id is fixed at construction, while the Name, Area and Enabled
 * setters each raise PropertyChanged so that bound views can refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Lanratra.Analytics.Contract.DataClasses
{
    public class LprLane : INotifyPropertyChanged
    {
        private string _name;
        private Rect _area;
        private bool _enabled;

        public string Id { get; }
        /// <summary>
        /// Each setter raises PropertyChanged even when the new value equals the old one, and
        /// CallerMemberName supplies the property's name.
        /// </summary>
        public string Name { get => _name; set { _name = value; OnPropertyChanged(); } }
        public Rect Area { get => _area; set { _area = value; OnPropertyChanged(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public LprLane(string id)
        {
            Id = id;
        }
    }
}
