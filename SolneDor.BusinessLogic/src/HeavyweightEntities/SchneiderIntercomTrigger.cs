/*
 * Trigger entity for Schneider intercom events holding an event type plus caller and callee texts;
 * the constructor fixes ID -1, a default name, the entity type and media 10026.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class SchneiderIntercomTrigger : TriggerEntity
    {
        #region Public members

        public long EventType;
        public string Caller = string.Empty;
        public string Callee = string.Empty;
        #endregion

        #region Constructor

        public SchneiderIntercomTrigger()
            : base(-1, "Schneider Trigger", (EntityType)EntityTypes.TriggerSchneiderIO1616, 10026)
        {
        }
        #endregion
    }
}
