using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Available blob IDs for the UITypesHandler
    /// </summary>
    public static class ConstantUIBlobIDs
    {
        /// <summary>
        /// List of available blob IDs for the UITypesHandler
        /// </summary>
        public static readonly List<long> IDs = new List<long>
        {
            84,
            83,
            75,
            74,
            73,
            72,
            71,
            70,
            47,
            46,
            81,
            82,
            50,
            80,
            76,
            77,
            78,
            79,
            48,
            49,
        };
    }
}
