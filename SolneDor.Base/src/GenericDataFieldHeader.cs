/*
 * Holds the metadata of one data column: its position, its title, and whether it is obligatory and
 * searchable.
 */
namespace SolneDor.Base
{
    public class GenericDataFieldHeader
    {
        public string TitleProperty;
        public int Index;
        public bool ObligationProperty;
        public bool Searchable;
        public string Title {
            get { return TitleProperty; }
            // Null or empty titles are stored as "", so after a set the getter never returns null;
            // the constructor assigns TitleProperty directly and can still store null.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    TitleProperty = "";
                    return;
                }

                TitleProperty = value;
            }
        }
        public bool Obligation { get => ObligationProperty; set => ObligationProperty = value; }

        public GenericDataFieldHeader(int index, string title, bool obligatory, bool searchable)
        {
            Index = index;
            TitleProperty = title;
            Obligation = obligatory;
            Searchable = searchable;
        }
    }
}
