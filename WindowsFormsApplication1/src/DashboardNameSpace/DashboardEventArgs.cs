/*
 * Carries the data for one dashboard event. The operation type is set by every constructor and can
 * be changed later. The preset ID is set only by the two-argument constructor and is read-only
 * after that. The go-to date is settable, and the volume level is a public field that starts at
 * 10.
 */
using System;

namespace DashboardNameSpace
{
    /// <summary>
    /// Class containing event data for dashboard operations
    /// </summary>
    public class DashboardEventArgs : EventArgs
    {
        #region variables

        private DashBoardOperation _operationType;
        /// <summary>
        /// Stays at default(DateTime), which is DateTime.MinValue, until GotoDate is assigned.
        /// </summary>
        private DateTime _GotoDate;
        private string _PresetID;

        /// <summary>
        /// No constructor touches this field, so every instance starts at 10 until a caller changes
        /// it.
        /// </summary>
        public int VolumeLevel = 10;

        #endregion

        #region constructors

        public DashboardEventArgs(DashBoardOperation operationType)
        {
            _operationType = operationType;
        }

        public DashboardEventArgs(DashBoardOperation operationType, string PresetID)
        {
            _operationType = operationType;
            _PresetID = PresetID;
        }

        #endregion

        #region properties

        public DashBoardOperation OperationType
        {
            get
            {
                return _operationType;
            }
            set
            {
                _operationType = value;
            }
        }
        public string PresetID
        {
            get
            {
                return _PresetID;
            }
        }



        public DateTime GotoDate
        {
            get
            {
                return _GotoDate;
            }
            set
            {
                _GotoDate = value;
            }
        }

        #endregion
    }
}
