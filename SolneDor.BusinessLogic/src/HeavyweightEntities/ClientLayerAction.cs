/*
 * One client layer action that names a layer and a camera, plus a popup display, fullscreen and
 * detailed-view flags and a digital preset. Alarm.IsAffectedBy matches LayerID.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class ClientLayerAction
    {
        public long LayerID, CameraID;

        public int PopupDisplay;

        public bool Fullscreen, DetailedAlarmView;

        public long DigitalPresetID = -1;
        /// <summary>
        /// The defaults are -1 for both IDs and the preset, display 0 and both flags off.
        /// </summary>
        public ClientLayerAction()
        {
            LayerID = -1;
            CameraID = -1;
            DigitalPresetID = -1;
            DetailedAlarmView = false;
            Fullscreen = false;
            PopupDisplay = 0;
        }

        /// <summary>
        /// The five-argument form chains to the full constructor with DigitalPresetID -1.
        /// </summary>
        public ClientLayerAction(long lid, long cid, int display, bool fs, bool dav)
            : this(lid, cid, display, fs, dav, -1)
        {
        }

        public ClientLayerAction(long lid, long cid, int display, bool fs, bool dav, long digitalPresetID)
        {
            LayerID = lid;
            CameraID = cid;
            PopupDisplay = display;
            Fullscreen = fs;
            DetailedAlarmView = dav;
            DigitalPresetID = digitalPresetID;
        }
    }
}
