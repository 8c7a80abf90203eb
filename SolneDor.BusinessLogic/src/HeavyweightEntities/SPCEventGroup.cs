using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Sammelt EventTypen in Gruppen.
    /// </summary>
    public class SPCEventGroup
    {
        /// <summary>
        /// Die Name der Eventgruppe
        /// </summary>
        public string Name;

        /// <summary>
        /// Die ID der Eventgruppe. Wenn die ID 1000000 ist, 
        /// dann ist es keine vorkonfigurierte Gruppe
        /// </summary>
        public int ID;

        /// <summary>
        /// Die EventType-IDs, die dieser Gruppe zugeordnet sind.
        /// </summary>
        public List<string> EventTypes;

        /// <summary> Der Konstruktor. Erzeugt eine Eventgruppe ohne EventType </summary>
        public SPCEventGroup()
        {
            // This empty group uses ID 1000000, the marker for a group that is not preconfigured.
            this.Name = string.Empty;
            this.ID = 1000000;

            // An empty list, not null, so callers can add event codes without a null check.
            this.EventTypes = new List<string>(); 
        }

        /// <summary>Der Konstruktor. Erzeugt eine Eventgruppe. </summary>
        /// <param name="type"> EventType-Objekt</param>
        public SPCEventGroup(SPCEventType type)
        {
            // The group name is the event type's localized text, for example "text (BA)".
            this.Name = type.ToString();
            // A preconfigured group takes the ID of its event type, for example BA gives ID 1.
            this.ID = type.ID;

            this.EventTypes = new List<string>();
			// The group holds exactly one entry, the event type's code string.
			this.EventTypes.Add(type.Value);
        }

        /// <summary>
        /// Die Datenbindung verwendet die ToString() Methode, 
        /// um den Text darzustellen.
        /// </summary>
        /// <returns>Der Name des Kontextes/Gruppe</returns>
        public override string ToString()
        {
            // Data binding shows this text, so a group with no name shows an empty entry.
            return Name;
        }
    }
}
