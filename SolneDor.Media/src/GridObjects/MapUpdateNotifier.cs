/*
 * Turns changes of the map's X, Y and Scale properties into UpdateNeeded callbacks. Each such
 * change is routed through a DelayedExecutionWithTimer rather than raising the callback directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolneDor.AdvancedMapBase;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{
    public class MapUpdateNotifier : IUpdateNotifier, IDisposable
    {
        private readonly IAdvancedMap _map;
        private readonly IDelayedExecution _delayedExecution;
        private readonly List<string> _propertyNames;

        public MapUpdateNotifier(IAdvancedMap map)
        {
            _delayedExecution = new DelayedExecutionWithTimer(RaiseUpdateNeeded, 100, 1000);
            _propertyNames = new List<string>() { "X", "Y", "Scale" };
            _map = map;
            _map.PropertyChanged += OnMapPropertyChanged;
        }

        public void Dispose()
        {
            _map.PropertyChanged -= OnMapPropertyChanged;
            // Clearing the callback means that a delayed run arriving after disposal invokes
            // nothing, because RaiseUpdateNeeded uses a null-conditional call.
            UpdateNeeded = null;
        }

        private void OnMapPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_propertyNames.Contains(e.PropertyName))
            {
                _delayedExecution.RequestExecution();
            }
        }

        private void RaiseUpdateNeeded()
        {
            UpdateNeeded?.Invoke();
        }

        public Action UpdateNeeded { get; set; }
    }
}
