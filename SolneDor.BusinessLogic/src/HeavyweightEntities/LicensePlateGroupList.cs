using System;
using System.Collections.Generic;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class LicensePlateGroupList
    {
        public static string DefaultName = string.Empty;
        /// <summary>The type of the trigger a list raises on its lane (a license plate in the list).</summary>
        public const SolneDor.Base.EntityType TYPE = SolneDor.Base.EntityType.TriggerLicensePlateInList;
        public bool Enabled;
        public string Name = "";
        public List<long> LicensePlateGroups = new List<long>();
        public long TriggerID = -1;
        public long TriggerIDCalibration = -1;

        public LicensePlateGroupList()
        {
            try
            {
                DefaultName = Resource1.LprGroupListDefaultName;
            }
            catch //Use default if the translation resources are unavailable.
            {
                DefaultName = "New list";
            }
        }

        public event EventHandler ListRemoved;

        public void OnListRemoved(object sender, EventArgs e)
        {
            ListRemoved?.Invoke(sender, e);
        }
    }
}
