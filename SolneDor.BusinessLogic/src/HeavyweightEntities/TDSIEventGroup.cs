using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Sammelt EventTypen in Gruppen.
    /// </summary>
    public class TDSIEventGroup
    {
        /// <summary>
        /// Die Name der Eventgruppe
        /// </summary>
        public string Name;

        /// <summary>
        /// Die ID der Eventgruppe. Wenn die ID 1000000 ist, 
        /// dann ist es keine vorkonfigurierte Gruppe
        /// </summary>
        public long ID;

        /// <summary>
        /// Die EventType-IDs, die dieser Gruppe zugeordnet sind.
        /// </summary>
        public List<long> EventTypes;

        /// <summary> Der Konstruktor. Erzeugt eine Eventgruppe ohne EventType </summary>
        public TDSIEventGroup()
        {
            // An empty group uses ID 1000000, the marker for a group that is not preconfigured.
            this.Name = string.Empty;
            this.ID = 1000000;

            // An empty list, not null, so event codes can be added directly.
            this.EventTypes = new List<long>();
        }

        /// <summary>
        /// Die Datenbindung verwendet die ToString() Methode, 
        /// um den Text darzustellen.
        /// </summary>
        /// <returns>Der Name des Kontextes/Gruppe</returns>
        public override string ToString()
        {
            // Data binding shows this name.
            return Name;
        }

    }
}
