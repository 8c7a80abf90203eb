/*
 * Describes one station by its screens and monitor list; the parameterless constructor creates
 * both empty.
 */
using OcularisNet.Messages.VideoWall.Server;
using System;
using System.Collections.Generic;

namespace OcularisNet.Messages.VideoWall.Client
{
    [Serializable]
    public class StationInfo
    {
        /// <summary>
        /// Shared per process and not serialized; only the ScreenInfo constructor takes the next
        /// number, so the first such station gets 0 and the others default to 0.
        /// </summary>
        private static int _idCounter = 0;
        public int _stationID;
        public ScreenInfo _screens;
        public List<Monitor> _monitors;

        public StationInfo()
        {
            _screens = new ScreenInfo();
            _monitors = new List<Monitor>();
        }

        public StationInfo(ScreenInfo screens)
        {
            _stationID = _idCounter;
            _idCounter++;
            _screens = screens;
            _monitors = new List<Monitor>();
        }
    }
}
