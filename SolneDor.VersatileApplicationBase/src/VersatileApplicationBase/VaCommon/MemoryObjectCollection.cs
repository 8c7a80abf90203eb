namespace SolneDor.VersatileApplicationBase.VaCommon
{
    using System;
    using System.Collections;

    /// <summary>
    /// The MemoryObjectCollection stores memory objects.
    /// </summary>
    public class MemoryObjectCollection : CollectionBase
    {
        /// <summary>
        /// Initializes a new instance of the MemoryObjectCollection class.
        /// </summary>
        public MemoryObjectCollection()
        {
        }

        /// <summary>
        /// The Add method adds a memory object to the collection.
        /// </summary>
        /// <param name="mo">The mo.</param>
        public void Add(MemoryObject mo)
        {
            this.List.Add(mo);
        }

        /// <summary>
        /// Gets or sets the element with the specified key.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The element with the specified key.</returns>
        public MemoryObject this[int index]
        {
            get
            {
                MemoryObject mo = null;
                // An out-of-range index returns null rather than throwing; the setter does throw.
                if (index >= 0 && index < this.Count)
                {
                    mo = (MemoryObject)this.List[index];
                }
                return mo;
            }

            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// The DeleteFromList method removes a memory object from the collection.
        /// </summary>
        /// <param name="ptr">The PTR.</param>
        public void DeleteFromList(IntPtr ptr)
        {
            // Removes only the first entry with a matching pointer, without freeing it, so the
            // memory is no longer tracked here.
            for (int intCounter = 0; intCounter < this.Count; intCounter++)
            {
                if (this[intCounter] != null && ptr.Equals(this[intCounter].Pointer))
                {
                    this.RemoveAt(intCounter);
                    return;
                }
            }
        }

        /// <summary>
        /// The FreeAndDeleteFromList method releases a pointer and removes the memory object from the collection.
        /// </summary>
        /// <param name="ptr">The PTR.</param>
        public void FreeAndDeleteFromList(IntPtr ptr)
        {
            for (int intCounter = 0; intCounter < this.Count; intCounter++)
            {
                // Frees before removing, so the entry is still reachable while Free runs.
                if (this[intCounter] != null && ptr.Equals(this[intCounter].Pointer))
                {
                    this[intCounter].Free();
                    this.RemoveAt(intCounter);
                    return;
                }
            }
        }

        /// <summary>
        /// The FreeAllGlobalMemory method frees and removes all memory objects from the collection.
        /// </summary>
        /// <returns>true if the collection held memory objects that were freed and removed, false otherwise.</returns>
        public bool FreeAllGlobalMemory()
        {
            // An empty collection returns false and changes nothing.
            if (this.Count < 1)
            {
                return false;
            }

            for (int intCount = 0; intCount < this.Count; intCount++)
            {
                this[intCount].Free();
            }

            this.Clear();

            return true;
        }
    }
}
