using System;

namespace SolneDor.Controls
{
    /// <summary>
    /// A panel of report mode that chooses what a query asks for, for one installation.
    /// </summary>
    public interface QueryPanel
    {
        Guid InstallationID { get; set; }

        void Init(Guid installationID);

        void ApplyConfig();

        void UpdateConfig();
    }
}
