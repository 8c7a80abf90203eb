/*
 * Holds cropping settings for a video stream: an on/off flag, aspect-ratio flags with 4:3
 * preselected, and a rectangle given as origin plus width and height.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsCropping.
    /// </summary>
    [Serializable]
    public class VsCropping
    {
        #region Members
        public bool Enabled;
        public bool Use4to3 = true;
        public bool Use16to9;
        public int CroppingRectangleX;
        public int CroppingRectangleY;
        public int CroppingRectangleWidth;
        public int CroppingRectangleHeight;
        #endregion
    }
}
