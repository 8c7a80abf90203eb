namespace SolneDor.Controls.ViewModels.SurveillanceMode
{
    public enum AlarmActionType
    {
        New,
        Activated,
        Deferred,
        Rejected,
        Confirmed
    }
}
