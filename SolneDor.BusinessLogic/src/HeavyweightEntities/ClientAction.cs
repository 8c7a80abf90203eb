/*
 * One client camera action that pairs a camera ID with mark and popup flags. The defaults are -1,
 * false and false.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class ClientAction
    {
        public long Cam;
        public bool Mark, Popup;

        public ClientAction()
            : this(-1, false, false)
        {
        }

        public ClientAction(long cameraID, bool marked, bool popup)
        {
            Cam = cameraID;
            Mark = marked;
            Popup = popup;
        }
    }
}
