using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// The last used entries of a text field (the login comments), most recent first, at most maxSize of them; the list is
    /// read and written through the given delegates, so that it lives where they keep it (the client configuration).
    /// </summary>
    public class History
    {
        private readonly int _maxSize;
        private readonly Func<List<string>> _getEntries;
        private readonly Action<List<string>> _setEntries;

        public History(int maxSize, Func<List<string>> getEntries, Action<List<string>> setEntries)
        {
            _maxSize = maxSize;
            _getEntries = getEntries;
            _setEntries = setEntries;
        }

        public List<string> GetAllLastUsed()
        {
            return new List<string>(_getEntries() ?? new List<string>());
        }

        /// <summary>
        /// Puts the entry first; an equal older entry goes, and so do the oldest beyond the maximum size. The list is
        /// written back where it is kept unless save is false.
        /// </summary>
        public void SetLastUsed(string entry, bool save = true)
        {
            List<string> entries = GetAllLastUsed();
            entries.Remove(entry);
            entries.Insert(0, entry);
            if (entries.Count > _maxSize)
            {
                entries.RemoveRange(_maxSize, entries.Count - _maxSize);
            }
            if (save)
            {
                _setEntries(entries);
            }
        }
    }
}
