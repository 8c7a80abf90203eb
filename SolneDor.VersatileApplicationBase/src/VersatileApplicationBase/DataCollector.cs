/*
 * Holds CountingData entries for one installation and looks up the running sum for a channel and
 * rule pair.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.VersatileApplicationBase
{
    public class DataCollector
    {
        #region Fields

        private Guid InstallationId;

        public List<CountingData> CountingDataList = new List<CountingData>();
        #endregion

        #region Constructor

        public DataCollector(Guid installationId)
        {
            this.InstallationId = installationId;
        }
        #endregion

        #region Methods

        public long GetValue(long channelID, long ruleID)
        {
            long retValue = 0;

            // The scan is linear, and the first entry matching both IDs wins, so a later duplicate
            // is never read. No match returns 0, which looks the same as a real sum of 0.
            foreach (CountingData countingData in this.CountingDataList)
            {
                if (countingData.ChannelId == channelID && countingData.RuleId == ruleID)
                {
                    retValue = countingData.DeltaSum;
                    break;
                }
            }

            return retValue;
        }
        #endregion
    }
}
