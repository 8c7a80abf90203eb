/*
 * Authorization settings whose Active Directory flag, true by default, is serialized as the LDAP
 * element.
 */
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AuthorizationManager : HeavyweightEntity
    {
        [XmlElement("LDAP")] 
        public bool EnableActiveDirectoySupport = true;
    }
}
