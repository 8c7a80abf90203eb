namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// This interface is used to get a user id that can be used for the connect request in case the selected user is not authorized 
    /// for some camera but that camera should be accessed. A common user id is used that is member of the permanent transcoding group.
    /// </summary>
    public interface ITranscodingUser
    {
        /// <summary>
        /// Used as the connect user when the selected user has no rights on the camera.
        /// </summary>
        long TranscodingUserID { get; }
    }
}
