using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess.Cameras;
using SolneDor.Media.GridObjects;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// A session's archive connection to a camera, kept for its archive images until its timer removes it; the
    /// camera's errors and service states are kept as its state.
    /// </summary>
    public class ArchiveObject
    {
        public string ID;
        public TimerWithID Timer;
        public ICameraGridObject Cam;
        public long UserID;
        public Error Err = Error.Unknown;

        public ArchiveObject(string id, ICameraGridObject cam, long userID)
        {
            ID = id;
            Timer = new TimerWithID { ID = id };
            Cam = cam;
            UserID = userID;
        }

        public void Camera_OnError(ErrorState args)
        {
            Err = args.Result;
        }

        public void Camera_OnService(Service serviceEventArgs)
        {
            Err = new Error(serviceEventArgs.State);
        }
    }
}
