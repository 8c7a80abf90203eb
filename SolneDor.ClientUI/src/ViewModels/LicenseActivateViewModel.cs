using System;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// The licence activation of an installation (the Activate licence menu command): the product ID the licence is
    /// requested for, read from the core when the dialog opens.
    /// </summary>
    public class LicenseActivateViewModel : ProductIDViewModel
    {
        public LicenseActivateViewModel(Guid installationID) : base(installationID)
        {
            BeginGetMachineID();
        }
    }
}
