/*
 * One audio command button holding an enable flag, a button ID, command text and a DTMF sequence.
 * The three-argument constructor leaves SolneDorButtonID at 0 and UseDTMF at true.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class AudioCommandButton
    {
        public bool Enabled;

        public long SolneDorButtonID;

        public string CommandText = "";

        public string DTMFSequence = "";

        public bool UseDTMF = true;

        public AudioCommandButton()
        {
        }

        public AudioCommandButton(bool Enabled, string commandText, string dtmfSequence)
        {
            this.Enabled = Enabled;
            CommandText = commandText;
            DTMFSequence = dtmfSequence;
        }
    }
}
