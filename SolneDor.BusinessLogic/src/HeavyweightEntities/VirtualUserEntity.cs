/*
 * Extends User with password settings, a list of group names and VirtualRights, and adds a group
 * count to its text form.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

using SolneDor.BusinessLogic;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	public class VirtualUserEntity : User
	{
        public bool UseSecondPassword;
        public int PasswordExpireInterval;
		public DateTime LastPasswordChange;
		[XmlArray("Groups"), XmlArrayItem("Group", typeof(string))]
		public ArrayList Groups = new ArrayList();
        public VirtualRights VirtualRights = new VirtualRights();
        public override string ToString()
        {
            // A null Groups list counts as 0. For example, three groups give the base text
            // followed by ", 3 groups".
            return base.ToString() + ", " + (Groups == null ? "0" : Groups.Count.ToString()) + " groups";
        }
    }
}
