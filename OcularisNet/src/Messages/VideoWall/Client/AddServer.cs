/*
 * Pairs a station description with a boolean ToAdd flag; the constructor sets both, and the flag
 * stays writable afterwards.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Client
{
	[Serializable]
    public class AddServer
    {
        bool _toAdd;
        public StationInfo _station;

        public bool ToAdd
        {
            get { return _toAdd; }
            set { _toAdd = value; }
        }

        public AddServer(StationInfo station, bool toAdd)
        {
            _station = station;
            _toAdd = toAdd;
        }
    }
}
