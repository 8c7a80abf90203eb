/*
 * Heavyweight entity that only stores connection settings: an Ebues TCP host and port, plus a
 * SolneDor host, port, user, password, profile and description. It overrides GetName to give
 * labels such as EbuesServerInfo<Main/7>.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class EbuesServerInfo : HeavyweightEntity
    {
        private const string ClassName = "EbuesServerInfo";

        ILogger _log = LoggerFactory.GetLogger(typeof(EbuesServerInfo));

        public string EbuesTcpHost;
        public int EbuesTcpPort;
        public string SolneDorHost;
        public int SolneDorPort;
        public string SolneDorUser;
        public string SolneDorPass;
        public string SolneDorProfile;
        public string SolneDorDescription;

        protected override string GetName()
        {
            return ("EbuesServerInfo<" + Name + "/" + ID + ">");
        }
    }

}
