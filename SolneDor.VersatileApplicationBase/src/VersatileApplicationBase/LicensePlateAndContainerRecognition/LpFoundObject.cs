/*
 * Carries one plate hit with its list, camera, module, confidence, group and country data, in the
 * form that LpFoundCollection stores.
 */
namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    using System.Collections.Generic;

    using SolneDor.Base;

    public class LpFoundObject
    {
        public LpFoundObject(long trigger, string lp, string listname, long camID, long time, string modulName, string cameraName, int confidence, bool unknown, List<long> groupIDs, CountryCode country)
        {
            this.TriggerID = trigger;
            this.Lp = lp;
            this.ListName = listname;
            this.CamID = camID;
            this.Time = time;
            this.CameraName = cameraName;
            this.ModulName = modulName;
            this.Confidence = confidence;
            this.Unknown = unknown;
            // Firsttime starts equal to Time. LpFoundCollection ages entries by Firsttime, so a
            // later change to Time does not extend how long an entry is kept.
            this.Firsttime = time;
            // The caller's list itself is stored, not a copy, so later changes to that list show
            // here.
            this.GroupIDs = groupIDs;
            this.Country = country;
        }

        public string Lp { get; set; }

        public string ListName { get; set; }

        public long CamID { get; set; }

        public long TriggerID { get; set; }

        public long Time { get; set; }

        public long Firsttime { get; set; }

        public string ModulName { get; set; }

        public string CameraName { get; set; }

        public int Confidence { get; set; }

        public bool Unknown { get; set; }

        public List<long> GroupIDs { get; set; }

        public CountryCode Country { get; set; }
    }
}
