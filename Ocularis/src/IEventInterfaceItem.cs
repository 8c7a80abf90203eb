using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// Raised with the item and the name of its new state.
    /// </summary>
    public delegate void EventInterfaceItemStateChange(IEventInterfaceItem item, string state);

    /// <summary>
    /// An action that an event-interface item can be told to carry out.
    /// </summary>
    public interface IEventInterfaceAction : IDevice
    {
    }

    /// <summary>
    /// A device of a third-party system joined through the event interface, with its states,
    /// actions and sub-devices.
    /// </summary>
    public interface IEventInterfaceItem : IDevice
    {
        event EventInterfaceItemStateChange OnEventInterfaceItemStateChanged;

        bool TriggerAction(IEventInterfaceAction action);

        int GetEventInterfaceActionsTotalCount();

        IEventInterfaceAction GetAction(int id);

        IEnumerable<IEventInterfaceAction> GetEventInterfaceActions();

        IEnumerable<IEventInterfaceItem> GetChildEventInterfaceItems();

        IEventInterfaceItem GetParentEventInterfaceItem();

        string StartListeningState();

        string GetCurrentStatus();
    }

    /// <summary>
    /// An adapter that offers the event-interface items of its installation, as a tree (top-level
    /// items) or as one flat list.
    /// </summary>
    public interface IEventInterfaceProvider
    {
        IEnumerable<IEventInterfaceItem> GetEventInterfaceItemsTree();

        IEnumerable<IEventInterfaceItem> GetEventInterfaceItems();
    }
}
