using Ocularis;

namespace OCAdapter
{
    /// <summary>
    /// A trigger of the site; Trigger asks the base to fire it.
    /// </summary>
    public class OCTrigger : ITrigger
    {
        private readonly OCAdapter _owner;
        private readonly BaseTrigger _trigger;

        internal OCTrigger(OCAdapter owner, BaseTrigger trigger)
        {
            _owner = owner;
            _trigger = trigger;
        }

        public string GetID() { return _trigger.ID; }
        public string GetDisplayName() { return _trigger.Name; }
        public void Trigger() { _owner.Send(new TriggerCommand { TriggerID = _trigger.ID }); }
    }
}
