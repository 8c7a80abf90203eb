/*
 * Carries one email export for the email handler: SMTP settings, subject, body, attachment paths
 * and recipients. Completion is signalled through the inherited job flags.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;

namespace SolneDor.VersatileApplicationBase
{
    public class EmailJob : LoggedJob
    {
        public ServerInfo SmtpConfiguration;
        public string Subject;
        public string Body;
        public string LocalRootDirectory;
        public string LocalSubDirectory;
        public IEnumerable<String> FullFilenames;
        public IEnumerable<String> Recipients;
    }
}
