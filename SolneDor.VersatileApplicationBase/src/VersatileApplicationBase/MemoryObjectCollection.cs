using System.Collections;


namespace SolneDor.VersatileApplicationBase
{
    public class MemoryObjectCollection : CollectionBase
    {
        public MemoryObjectCollection()
        {

        }

        public void Add(MemoryObject mo)
        {
            this.List.Add(mo);
        }

        /// <summary>
        /// Returns null for an index that is out of range.
        /// </summary>
        public MemoryObject this[int index] // Indexer declaration  
        {
            get
            {
                MemoryObject mo = null;
                if ((index >= 0) && (index < this.Count))
                {
                    mo = (MemoryObject)(this.List[index]);
                }
                return mo;
            }
            set
            {
                this.List[index] = value;
            }
        }
        /// <summary>
        /// Removes only the first entry with the given pointer, without freeing it. The caller then
        /// owns the memory.
        /// </summary>
        public void DeleteFromList(System.IntPtr ptr)
        {
            // own loop for index to remove object from list
            for (int i = 0; i < Count; i++)
            {
                if (this[i] != null && ptr.Equals(this[i].Pointer)) //you can use Equals to compare IntPtr instances.
                {
                    RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Frees the memory and then removes the entry. Only the first match is handled.
        /// </summary>
        public void FreeAndDeleteFromList(System.IntPtr ptr)
        {
            // own loop for index to remove object from list
            for (int i = 0; i < Count; i++)
            {
                if (this[i] != null && ptr.Equals(this[i].Pointer)) //you can use Equals to compare IntPtr instances.
                {
                    this[i].Free();
                    RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Frees the memory of all items and clears the list.
        /// </summary>
        /// <returns>false if no items in list, that is Count &lt; 1</returns>
        public bool FreeAllGlobalMemory()
        {
            // Returns false for an empty list without calling Clear.
            if (Count < 1)
            {
                return false;
            }
            for (int i = 0; i < Count; i++)
            {
                this[i].Free();
            }
            Clear();
            return true;
        }
    }
}
