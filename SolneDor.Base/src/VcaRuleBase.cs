namespace SolneDor.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Xml.Serialization;

    /// <summary>Defines VcaRuleBase.</summary>
    [XmlInclude(typeof(VcaRuleBaseAppears))]
    [XmlInclude(typeof(VcaRuleBaseDisappears))]
    [XmlInclude(typeof(VcaRuleBaseDwells))]
    [XmlInclude(typeof(VcaRuleBaseEnters))]
    [XmlInclude(typeof(VcaRuleBaseExits))]
    [XmlInclude(typeof(VcaRuleBaseInside))]
    [XmlInclude(typeof(VcaRuleBaseLeftBehind))]
    [XmlInclude(typeof(VcaRuleBaseLoitering))]
    [XmlInclude(typeof(VcaRuleBaseOccupies))]
    [XmlInclude(typeof(VcaRuleBaseSceneChange))]
    [XmlInclude(typeof(VcaRuleBaseTakenAway))]
    [XmlInclude(typeof(VcaRuleBaseTripWire))]
    public class VcaRuleBase
    {
        #region Fields

        /// <summary>The plane type.</summary>
        public VcaPlaneType PlaneType;

        /// <summary>Basename for the rule .</summary>
        public VcaRuleBaseType RuleBaseType;

        /// <summary>The target type.</summary>
        public VcaTargetType TargetType = VcaTargetType.ANYTHING;

        /// <summary>The trigger type.</summary>
        public VcaTriggerType TriggerType;

        /// <summary>The type view type.</summary>
        public VcaViewType ViewType = VcaViewType.PARTIAL;

        /// <summary>The polylines as list.</summary>
        public List<List<Point>> PolyLines = new List<List<Point>>();
        #endregion

        #region Public Methods and Operators

        /// <summary>Maybe not good to use.</summary>
        /// <returns>A byte array with a single element.</returns>
        [Obsolete]
        public byte[] ToByteArray()
        {
            return new byte[1];
        }

        /// <summary>Rotate180 all objects</summary>
        public void Rotate180()
        {
            // Builds new outer and inner lists instead of changing them in place. Any reference
            // held to the previous PolyLines or its inner lists keeps the unrotated points. Empty
            // lists stay empty.
            this.PolyLines = this.PolyLines.Select(l => l.Select(p => p.Rotate180()).ToList()).ToList();
        }
        #endregion
    }
}
