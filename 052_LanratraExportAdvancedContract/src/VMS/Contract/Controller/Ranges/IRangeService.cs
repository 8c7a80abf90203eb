namespace VMS.Contract.Controller.Ranges
{
    /// <summary>
    /// Delivers the recording ranges of one camera (IRangeServiceFactory creates it per camera).
    /// </summary>
    public interface IRangeService
    {
    }
}
