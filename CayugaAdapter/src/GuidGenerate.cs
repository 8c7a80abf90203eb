/*
 * Turns the installation manager's next ID for _InstallationId, set by Discover, into a layout ID
 * string.
 */
using SolneDor.BusinessLogic;
using System;

namespace CayugaAdapter
{
    public class GuidGenerate
    {
        public static Guid _InstallationId;

        public static string GetGuid()
        {
            return
                Convert.ToString(InstallationManager.GetNextId(_InstallationId));
        }
    }
}
