/*
 * Carries one manual export's installation, camera, time range, target and user from the factory
 * that fills it to the announcing agents.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class ManualExportEvent
    {
        public System.Guid InstallationId { get; set; }
        public long VideoSourceId { get; set; }
        public System.DateTime Start { get; set; }
        public System.DateTime Stop { get; set; }
        public string ExportTarget { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
    }
}
