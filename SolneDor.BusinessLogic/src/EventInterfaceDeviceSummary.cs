/*
 * Immutable per-device counts of event interface items, actions, events and states, set once in
 * the constructor; ToString gives one printable line such as "Door [AccessControl], items: 4,
 * actions: 2, events: 3, states: 1".
 */
namespace SolneDor.BusinessLogic
{
    internal class EventInterfaceDeviceSummary
    {
        public readonly string Name;
        public readonly int NumberOfItems;
        public readonly int NumberOfActions;
        public readonly int NumberOfEvents;
        public readonly int NumberOfStates;

        internal EventInterfaceDeviceSummary(string name, int numberOfItems, int numberOfActions, int numberOfEvents, int numberOfStates)
        {
            Name = name;
            NumberOfItems = numberOfItems;
            NumberOfActions = numberOfActions;
            NumberOfEvents = numberOfEvents;
            NumberOfStates = numberOfStates;
        }

        public override string ToString()
        {
            return $"{Name}, items: {NumberOfItems}, actions: {NumberOfActions}, events: {NumberOfEvents}, states: {NumberOfStates}";
        }
    }
}
