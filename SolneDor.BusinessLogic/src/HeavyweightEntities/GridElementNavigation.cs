/*
 * Holds the display and navigation settings for one grid element: its position, two offsets, four
 * integer icon settings and a set of on/off display flags. It has only auto-properties and does no
 * work of its own.
 */
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable()]
    public class GridElementNavigation
    {

        public GridElementNavigation()
        {
            // Gives each new instance its own empty GridElement, so the property is not null until
            // a caller replaces it.
            GridElement = new GridElement();
        }

        public bool ShowOffset { get; set; }
        public long Offset { get; set; }
        public long ManualOffset { get; set; }
        public int NavigationXPosition { get; set; }
        public int NavigationYPosition { get; set; }
        public GridElement GridElement { get; set; }
        public bool ShowExportIcon { get; set; }
        public int ShowNavigationIconLeft { get; set; }
        public int ShowNavigationIconRight { get; set; }
        public int ShowNavigationIconTop { get; set; }
        public int ShowNavigationIconBottom { get; set; }
        public bool IsSelected { get; set; }
        public bool ShowPrivacyMasking { get; set; }
        public bool ShowTrackingData { get; set; }
        public bool ShowRules { get; set; }
        public bool ShowCounts { get; set; }
        public bool ShowClassification { get; set; }
        public bool ShowPath { get; set; }
    }
}
