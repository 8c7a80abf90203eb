/*
 * Device entity for a counting machine with alarm frame-rate, pre-alarm and export settings and a
 * list of linked camera IDs. It counts as affected when its base entity or any listed camera
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class CountingMachine : DeviceEntity
    {
        private ILogger _log = LoggerFactory.GetLogger (typeof(CountingMachine));
        private const string ClassName = "CountingMachine";

        /// <summary>
        /// Each new instance gets an identification made of Random_ID_ followed by a random number
        /// from 1000 through 9998, since Random.Next excludes its upper bound.
        /// </summary>
        public string MachineIdentification = "Random_ID_" + new Random().Next(1000, 9999);

        public long AlarmFPS = 5000;

        // 3 Cams
        public const int MaxCams = 3;

        public List<long> Cams = new List<long>();

        public long PreAlarmDuration;

        public bool EnableAutomaticExport;
        
        #region ConstructorsAndDestructor
        public CountingMachine() 
        {
            // Assign an entity type here!
            Type       = EntityType.CountingMachine;
            MediaID    = -1;
        }
        #endregion

        #region OverrideMethods
        protected override string GetName()
        {
            return string.Concat("CountingMachine<", Name, "/", ID, ">");
        }

        public override bool IsAffectedBy(long entityID)
        {
            string CN = "[" + GetName() + ".IsAffectedBy]";
            _log.Debug(CN, " " + entityID);

            // Checks the base entity first, then scans Cams in order. An empty list falls through
            // to false.
            if (base.IsAffectedBy(entityID)) return true;
            foreach (long l in Cams)
            {
                if (l == entityID) return true;
            }
            _log.Debug(CN, " return false");
            return false;
        }
        #endregion
    }
}
