/*
 * Plain record of one found plate, with trigger, camera, module, group and list names, confidence,
 * country and times.
 */
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class LpFoundObject
    {
        public long TriggerID = -1;
        public string LP = "";
        public string ListName = "";
        public long CamID = -1;
        public long Time;
        public long Firsttime;
        public string ModulName = "";
        public string CameraName = "";
        public int Confidence;
        public bool Unknown;
        public long GroupID = -1;
        public CountryCode Country = CountryCode.Undefined;

        public LpFoundObject(long trigger, string lp, string listname, long CamID, long time, string modulName, string cameraName, int confidence, bool unknown, long groupID, CountryCode country)
        {
            TriggerID = trigger;
            LP = lp;
            ListName = listname;
            // The parameter has the same name as the field, so the field is reached through this.
            this.CamID = CamID;
            Time = time;
            CameraName = cameraName;
            ModulName = modulName;
            Confidence = confidence;
            Unknown = unknown;
            // Firsttime is still 0 at this point, so it always takes time; LpFoundCollection ages
            // records by this value.
            if (Firsttime == 0)
            {
                Firsttime = time;
            }
            GroupID = groupID;
            Country = country;
        }
        /// <summary>
        /// Returns an empty string rather than a description of the record.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

    }
}
