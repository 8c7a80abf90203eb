namespace SolneDor.ClientUI
{
    /// <summary>
    /// The licence activation dialog (the Activate licence menu command): the product ID to request the licence for, and
    /// where to request it, as in the offline activation.
    /// </summary>
    public class LicenseActivateDialog : ActivateProductOfflineView
    {
    }
}
