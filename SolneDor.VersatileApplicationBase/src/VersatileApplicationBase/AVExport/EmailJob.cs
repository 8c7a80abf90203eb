/*
 * Describes one email that EmailHandler sends: the SMTP server, subject, body, attachment paths
 * and recipients.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class EmailJob : LoggedJob
    {
        public ServerInfo SmtpConfiguration;
        public string Subject;
        public string Body;
        public string LocalRootDirectory;
        public string LocalSubDirectory;
        public IEnumerable<string> FullFilenames;
        public IEnumerable<string> Recipients;
    }
}
