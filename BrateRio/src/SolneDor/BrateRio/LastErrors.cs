/*
 * Keeps a short rolling history of error strings. Add drops the oldest entries so at most five
 * remain, the indexer returns null past the end, and ToString joins the entries into one string.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace SolneDor.BrateRio
{
    /// <summary>
    /// Generic Container
    /// </summary>
    public class LastErrors : System.Collections.CollectionBase
    {
        /// <summary>
        /// Appends first and then trims from the front, so after adding a sixth entry the first one
        /// is gone and indexes shift down by one.
        /// </summary>
        public void Add(string le)
        {
            List.Add(le);
            if (Count > 5)
                while (Count > 5)
                {
                    List.RemoveAt(0);
                }
        }

        /// <summary>
        /// Reads past the last entry return null instead of throwing, and writes past it are
        /// silently ignored.
        /// </summary>
        public string this[int index]
        {
            get
            {
                string erg = null;
                if (Count > index)
                {
                    erg = (string)List[index];
                }
                return erg;
            }
            set
            {
                if (Count > index)
                    List[index] = value;
            }
        }

        /// <summary>
        /// Entries are concatenated without separators, and the result is cut to its first 4000
        /// characters.
        /// </summary>
        public override string ToString()
        {
            String s = "";
            for (int i = 0; i < Count; i++)
            {
                s += this[i];
            }
            if (s.Length > 4000)
                s = s.Substring(0, 4000);
            return s;
        }


    } // Class LastErrors
}
