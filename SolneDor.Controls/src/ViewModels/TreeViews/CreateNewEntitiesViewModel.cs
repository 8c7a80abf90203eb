/*
 * Describes one create-new entry: a key, display text and enabled flag, plus a command that hands
 * the key back through the supplied callback.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class CreateNewEntitiesViewModel
    {
        private readonly Action<string> _triggerCallback;

        public string Text { get; }
        public bool IsEnabled { get; }
        public string Key { get; }

        public RelayCommand TriggerCommand { get; }
        
        public CreateNewEntitiesViewModel(string key, string text, Action<string> triggerCallback, bool isEnabled)
        {
            _triggerCallback = triggerCallback;
            Text = text;
            IsEnabled = isEnabled;
            Key = key;
            TriggerCommand = new RelayCommand(TriggerCommandExecute);
        }

        private void TriggerCommandExecute(object obj)
        {
            // With a null callback, running the command does nothing.
            _triggerCallback?.Invoke(Key);
        }
    }
}
