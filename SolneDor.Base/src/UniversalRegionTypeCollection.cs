/*
 * A typed list of UniversalRegionType. Clone gives a new collection that holds the same region
 * objects, not copies of them.
 */
using System;
using System.Collections;

namespace SolneDor.Base
{

    /// <summary>
    /// A strongly-typed collection of <see cref="SolneDor.Base.UniversalRegionType"/> objects.
    /// </summary>

    [Serializable()]
    public class UniversalRegionTypeCollection : CollectionBase, ICloneable
    {
        public int Add(UniversalRegionType ut)
        {
            return List.Add(ut);
        }

        public UniversalRegionType this[int index]
        {
            get { return (UniversalRegionType)List[index]; }
            set { List[index] = value; }
        }

        public object Clone()
        {
            UniversalRegionTypeCollection cl = new UniversalRegionTypeCollection();

            // Adding through InnerList skips CollectionBase's insert hooks. The regions themselves
            // are shared, so changing one through the clone also changes it in the original.
            foreach(UniversalRegionType ur in this.InnerList)
            {
                cl.InnerList.Add(ur);
            }

            return cl;
        }
    }
}
