using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Identity is the ID alone; the name does not take part in equality.
    /// </summary>
    public class AlarmClassification
    {

        private string _name;
        public int ID { get; set; }


        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        public AlarmClassification(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public AlarmClassification()
        {
            // Default Constructor
        }

        /// <summary>
        /// Two classifications with the same ID but different names are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is AlarmClassification a) && ID == a.ID;
        }

        /// <summary>
        /// Hash code is consistent with Equals because it uses only the ID.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        /// <summary>
        /// Calls ToString for AlarmClassification
        /// </summary>
        /// <returns>The name</returns>
        public override string ToString()
        {
            // Returns null when Name has not been set.
            return Name;
        }

        /// <summary>
        /// The <see cref="Text"/> property is used by the ControlExtensions component to synchronize attributed controls.
        /// </summary>
        public string Text => Name;

        /// <summary>
        /// Constructs a deep copy of the alarm classification
        /// </summary>
        /// <returns>The deep copy</returns>
        public AlarmClassification GetCopy()
        {
            // The copy shares the name string, which is immutable.
            return new AlarmClassification
            {
                ID = ID,
                Name = Name
            };
        }
    }
}
