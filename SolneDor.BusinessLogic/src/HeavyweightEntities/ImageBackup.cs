/*
 * Entity for image backup settings: a time value (default 3600000) and a password, created with ID
 * -1.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class ImageBackup : HeavyweightEntity
    {
        public long Time = 3600000;
        public string Password = "";
        
        public ImageBackup()
            : base(-1, "GND", Base.EntityType.SetImageTaskManagementSystem, -1)
        {}
    }
}
