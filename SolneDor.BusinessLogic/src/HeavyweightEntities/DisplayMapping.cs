using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Which video wall display module shows the focus tiles of a profile's pop-up display (window).
    /// </summary>
    [Serializable]
    public class DisplayMapping
    {
        public DisplayMapping()
        {
        }

        public DisplayMapping(int popUpDisplay, long displayModuleID)
        {
            PopUpDisplay = popUpDisplay;
            DisplayModuleID = displayModuleID;
        }

        public int PopUpDisplay { get; set; }

        public long DisplayModuleID { get; set; }
    }
}
