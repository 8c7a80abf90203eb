namespace SolneDor.BusinessLogic.PTZ
{
    /// <summary>
    /// PTZ helpers
    /// </summary>
    public static class PTZHelper
    {
        /// <summary>
        /// checks if user rights are sufficient for the active camera
        /// </summary>
        /// <param name="manager">PTZ Manager instance</param>
        /// <returns>true if user has rights to control the active PTZ camera</returns>
        public static bool IsAuthorizedForActiveCamera(IPTZManager manager)
        {
            bool bPTZRights = false;
            var entity = manager.ActiveEntity; //this will be the preview entity
            if (null != entity)
            {
                // Both the PTZ right and the live right are required. A missing entity gives
                // false. RegisteredCamera is not checked for null here.
                bPTZRights = manager.RegisteredCamera.UserInformationProvider.CheckUserRights(entity.ID, SolneDor.Base.RightType.CameraPtzControl);
                bPTZRights &= manager.RegisteredCamera.UserInformationProvider.CheckUserRights(entity.ID, SolneDor.Base.RightType.DeviceLive);
            }
            return bPTZRights;
        }
    }
}
