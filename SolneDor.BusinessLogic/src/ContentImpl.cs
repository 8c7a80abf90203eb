/*
 * Groups the sequences of one content item. The first sequence sets ID and Alias, AddSequence
 * appends later ones, and GetSequences hands out a copy of the list.
 */
#region

using System.Collections.Generic;

#endregion

namespace SolneDor.BusinessLogic
{
	internal class ContentImpl : Content
    {
        public ContentImpl(Sequence seq)
        {
            _sequences = new List<Sequence>();
            ID = seq.ID;
            Alias = seq.Alias;
            AddSequence(seq);
        }

	    #region Content Members
        public string Alias { get; internal set; }
		public long ID { get; internal set; }
	    public IEnumerable<Sequence> GetSequences()
        {
            // A new list is returned, so callers cannot change the internal one.
            return new List<Sequence>(_sequences);
        }

	    #endregion

        #region Internal Members
        internal void AddSequence (Sequence seq)
        {
            _sequences.Add(seq);
        }
        #endregion

        #region Private members
        List<Sequence> _sequences;
        #endregion
    }
}
