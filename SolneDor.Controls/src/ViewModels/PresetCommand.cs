/*
 * Pairs a display name with a command; ToString returns the name, so the object shows as that text
 * wherever it is rendered through ToString.
 */
using System.Windows.Input;

namespace SolneDor.Controls.ViewModels
{
    public class PresetCommand
    {
        public string Name { get; }
        public ICommand Command { get; }

        public PresetCommand(string name, ICommand command)
        {
            Name = name;
            Command = command;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
