/*
 * Holds three fixed lists of blob IDs: 32 for buttons, 17 for cameras and 34 for event interfaces.
 * Each list keeps the order given, and no value appears twice or in more than one list.
 */
using System.Collections.Generic;
using SolneDor.ImageResources;

namespace SolneDor.Base
{
    public static class ConstantUiBlobIDs
    {
        public static readonly List<long> ButtonIDs = new List<long>()
            {
                84, 83, 75, 74, 73, 72, 71, 70,
                47, 46, 81, 82, 50, 80, 76, 77,
                78, 79, 48, 49, 85, 86, 87, 88,
                89, 90, 91, 92, 93, 94, 95, 96
            };

        /// <summary>
        /// The cameras list is not in ascending order, so anything that depends on position sees it
        /// in the order written here.
        /// </summary>
        public static readonly List<long> CameraIDs = new List<long>()
            {   
                54, 57, 58,
                129, 131, 130,
                133, 132, 134,
                135, 136, 137,
                139, 138, 140,
                141, 142
            };

        public static readonly List<long> EventInterfaceIDs = new List<long>()
            {
                168, 169, 170, 171, 172, 173, 174, 175,
                176, 177, 178, 179, 180, 181, 182, 183,
                150, 151, 152, 153, 154, 155, 156, 157,
                158, 159, 160, 161, 162, 163, 164, 165,
                166, 167
            };
    }
}
