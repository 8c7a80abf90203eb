using SolneDor.Base;
using SolneDor.TextResources;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Shows where a user's or group's right set comes from; None is the default value 0.
    /// </summary>
    public enum VirtualRightType
    {
        None, // Virtual rights type is not set; Normaly, you do not have to handle this.
        User, // Right set is for this user
        UserInherited, // Right set comes from one of the users groups
        Group, // Right set is for this group
        GroupInherited, //Right set comes from the users group, which is a member of another group
    }
}
