/*
 * Identifies an entity by the pair of installation Guid and numeric entity ID, and compares by
 * value so two instances with the same pair are equal.
 */
using System;

namespace SolneDor.Base
{
    public class EntityIdentifier
    {
        /// <summary>
        /// Guid.Emtpy means unknown
        /// </summary>
        public Guid InstallationID { get; set; }
        /// <summary>
        /// -1 means none, 0 means unknown
        /// </summary>
        public long EntityID { get; set; }

        public EntityIdentifier()
        {
        }

        public EntityIdentifier(Guid installationID, long entityID)
        {
            InstallationID = installationID;
            EntityID = entityID;
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for a null argument or an unrelated type, and both give
            // false.
            EntityIdentifier p = obj as EntityIdentifier;
            if (p == null)
            {
                return false;
            }

            return InstallationID.Equals(p.InstallationID) && EntityID == p.EntityID;
        }

        public override int GetHashCode()
        {
            // Uses both parts, so equal identifiers hash the same. Different pairs can still
            // collide, and Equals then tells them apart.
            return InstallationID.GetHashCode() + EntityID.GetHashCode();
        }


        public override string ToString()
        {
            return GetType().Name + " " + InstallationID.ToString() + " " + EntityID.FormatAsIDWithOriginalValue();
        }
    }
}
