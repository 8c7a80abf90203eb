using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.GridObject
{
    /// <summary>
    /// Back/forward history: Push drops everything after the current entry, like a browser history,
    /// and the navigation state is raised as property changes for binding.
    /// </summary>
    public class NavigableExtendedStack<T> : ObservableObject, IEnumerable<T>, IEnumerable where T : IEquatable<T>
    {
        private int _indexOfCurrent = 0;

        /// <summary>
        /// Gets the entry which is the current or latest entry in the navigable extended stack.
        /// </summary>
        public T Current
        {
            get
            {
                // Gives default(T) instead of throwing when the index is -1 after Reset or past
                // the end.
                return IndexOfCurrent < 0 || IndexOfCurrent > Entries.Count - 1 ? default(T) : Entries[IndexOfCurrent];
            }
        }

        /// <summary>
        /// Gets or sets the index of the element closest to the actual element
        /// </summary>
        /// <value>The index of the current.</value>
        public int IndexOfCurrent
        {
            get { return _indexOfCurrent; }
            // Setting the index directly raises a change only for IndexOfCurrent, not for Current
            // or the Has* flags.
            set { Set(ref _indexOfCurrent, value); }
        }

        private List<T> Entries { get; } = new List<T>();


        public NavigableExtendedStack()
        {
        }

        public NavigableExtendedStack(params T[] entries)
        {
            if (entries == null || entries.Length == 0)
            {
                return;
            }

            Entries.AddRange(entries);
            // After construction the last given entry is current; with no entries the index stays
            // 0 on an empty list, so Current is default.
            IndexOfCurrent = Entries.Count - 1;
        }

        public void Push(T element)
        {
            // Forward entries are removed first, so after going back a push replaces the branch
            // that was there.
            StripAfterCurrent();
            Entries.Add(element);
            IndexOfCurrent = Entries.Count - 1;
            RaisePropertyChangedEvents();
        }

        /// <summary>
        /// Gets the number of entries in the stack.
        /// </summary>
        /// <value>The count.</value>
        public int Count => Entries.Count;

        /// <summary>
        /// Gets a value indicating whether this instance has previous the in list.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has previous the in list; otherwise, <c>false</c>.
        /// </value>
        public bool HasPreviousInList => IndexOfCurrent > 0;

        /// <summary>
        /// Gets a value indicating whether this instance has next the in list.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has next the in list; otherwise, <c>false</c>.
        /// </value>
        public bool HasNextInList
        {
            get { return IndexOfCurrent >= 0 && IndexOfCurrent < Count - 1; }
        }

        public T this[int index] => Entries[index];

        /// <summary>
        /// Moves to previous in the stack.
        /// </summary>
        public void MoveToPrevious()
        {
            if (HasPreviousInList)
            {
                IndexOfCurrent -= 1;
            }
            // Events are raised even when the move does not happen.
            RaisePropertyChangedEvents();
        }

        /// <summary>
        /// Moves to next in the stack.
        /// </summary>
        public void MoveToNext()
        {
            if (HasNextInList)
            {
                IndexOfCurrent += 1;
            }
            RaisePropertyChangedEvents();
        }

        /// <summary>
        /// Removes all entries after the current one.
        /// </summary>
        public void StripAfterCurrent()
        {
            // After Reset the index is -1, so nothing is stripped, and a following Push sets the
            // index to 0.
            if (IndexOfCurrent < 0)
            {
                return;
            }
            for (int i = Entries.Count - 1; i > IndexOfCurrent; i--)
            {
                Entries.RemoveAt(i);
            }
            RaisePropertyChangedEvents();
        }

        public void Add(T newValue)
        {
            // Lets collection initialiser syntax build the stack; each element becomes current as
            // it is added.
            Push(newValue);
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            // Writes the field directly, so no property change events are raised on reset.
            _indexOfCurrent = -1;
            Entries.Clear();
        }



        #region IEnumerable<T> Members


        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Entries[i];
            }
            yield break;
        }



        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Raises the property changed events.
        /// </summary>
        private void RaisePropertyChangedEvents()
        {
            RaisePropertyChanged(nameof(IndexOfCurrent));
            RaisePropertyChanged(nameof(Current));
            RaisePropertyChanged(nameof(HasNextInList));
            RaisePropertyChanged(nameof(HasPreviousInList));
            RaisePropertyChanged(nameof(Count));
        }
    }
}
