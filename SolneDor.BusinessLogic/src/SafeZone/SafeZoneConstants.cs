using System;

namespace SolneDor.BusinessLogic.SafeZone
{
    public static class SafeZoneConstants
    {
        /// <summary>
        /// Identifies this client to the analytics setup tool it starts.
        /// </summary>
        public static readonly Guid SetupToolGuid = new Guid("5a4e7c1d-3b62-4f0e-9d85-2c7a6b1f0e93");
    }
}
