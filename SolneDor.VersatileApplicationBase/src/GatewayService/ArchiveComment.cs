/*
 * Error-carrying result that tells the caller whether an archive comment is required.
 */
using System.Runtime.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class ArchiveComment : ErrorObject
    {
        [DataMember]
        public bool CommentNeeded;
    }
}
