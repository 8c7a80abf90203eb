using System;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary> Element of the ActionGroups list </summary>
  [Serializable]
  public class ServiceAction
  {
    #region Public Member

    /// <summary> ID of the Services which the Action should be processed</summary>
        public long ServiceID;

    /// <summary> ID of SIM Actions </summary>
    public long ActionID;


    #endregion

    #region Constructor(s)

    /// <summary> Standardconstructor </summary>
    public ServiceAction()
      : this(-1, -1)
    {
    }

    /// <summary>Constructor</summary>
    /// <param name="aID">Action ID</param>
    /// <param name="sID">Service ID</param>
    public ServiceAction(long sID, long aID)
    {
      // The parameter order is service first, then action. Note that TourActionEntry takes its
      // arguments the other way round.
      this.ServiceID = sID;
      this.ActionID = aID;
    }

    #endregion
  }
}
