/*
 * Describes the stock view layouts. GetLayoutTemplates returns fifteen descriptions, each pairing
 * a layout identifier string with a display name, and GetLocations turns one of those identifier
 * strings into the rectangles of its view cells. Rectangles are in unit coordinates, 0 to 1 on
 * each axis, passed as x1, y1, x2, y2. Square grids from 1x1 to 8x8 are computed by HomoLayout,
 * and the other seven layouts are fixed tables. The identifier strings in the two methods must
 * match exactly, since GetLocations compares whole strings and returns null for anything else.
 */
using Ocularis;

namespace NetDVMSAdapter
{
    // Class NetDVMSLayoutTemplate
    // Holds all NetDVMS stock layout templates. Used when you have a NetDVMS server.
    internal class NetDVMSLayoutTemplate
    {
        /// <summary>
        /// Splits the unit square into iSize rows and iSize columns and returns iSize squared cells
        /// in row-major order, so row iY, column iX sits at index iY * iSize + iX. Example: iSize 3
        /// gives 9 cells, and row 1, column 2 is index 5, with x from about 0.667 to 1.0 and y from
        /// about 0.333 to 0.667. A size of 0 gives an empty array.
        /// </summary>
        static ViewLocation[] HomoLayout(int iSize)
        {
            float x1, y1, x2, y2;
            ViewLocation[] locations = new ViewLocation[iSize * iSize];

            for (int iY = 0; iY < iSize; iY++)
            {
                y1 = (float)(iY) / (float)(iSize);
                y2 = (float)(iY + 1) / (float)(iSize);

                // The last row and the last column are pinned to exactly 1.0, so the grid always
                // reaches the far edges.
                if (iY == iSize - 1)
                {
                    y2 = 1.0f;
                }

                for (int iX = 0; iX < iSize; iX++)
                {
                    x1 = (float)(iX) / (float)(iSize);
                    x2 = (float)(iX + 1) / (float)(iSize);

                    if (iX == iSize - 1)
                    {
                        x2 = 1.0f;
                    }

                    locations[(iY * iSize) + iX] = new ViewLocation(x1, y1, x2, y2);

                }

            }

            return locations;
        }


        /// <summary>
        /// Builds a new array of fifteen new descriptions on every call, so callers may change what
        /// they get without affecting later calls. Indices 0 to 7 are the square grids 1x1 to 8x8
        /// in size order, and indices 8 to 14 are the fixed layouts in the same order as the cases
        /// in GetLocations.
        /// </summary>
        static internal LayoutDescription[] GetLayoutTemplates()
        {
            LayoutDescription[] m_LayoutTemplates = new LayoutDescription[15];

            m_LayoutTemplates[0] = new LayoutDescription();
            // m_strGuid holds the layout's identifier string, which is the key GetLocations
            // switches on.
            m_LayoutTemplates[0].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1x1, VideoOS.RemoteClient.Application";
            // Display names are text for the user; GetLocations never looks at them.
            m_LayoutTemplates[0].m_strDisplayName = "1 x 1";

            m_LayoutTemplates[1] = new LayoutDescription();
            m_LayoutTemplates[1].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2x2, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[1].m_strDisplayName = "2 x 2";

            m_LayoutTemplates[2] = new LayoutDescription();
            m_LayoutTemplates[2].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout3x3, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[2].m_strDisplayName = "3 x 3";

            m_LayoutTemplates[3] = new LayoutDescription();
            m_LayoutTemplates[3].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x4, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[3].m_strDisplayName = "4 x 4";

            m_LayoutTemplates[4] = new LayoutDescription();
            m_LayoutTemplates[4].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout5x5, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[4].m_strDisplayName = "5 x 5";

            m_LayoutTemplates[5] = new LayoutDescription();
            m_LayoutTemplates[5].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout6x6, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[5].m_strDisplayName = "6 x 6";

            m_LayoutTemplates[6] = new LayoutDescription();
            m_LayoutTemplates[6].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout7x7, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[6].m_strDisplayName = "7 x 7";

            m_LayoutTemplates[7] = new LayoutDescription();
            m_LayoutTemplates[7].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout8x8, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[7].m_strDisplayName = "8 x 8";

            m_LayoutTemplates[8] = new LayoutDescription();
            m_LayoutTemplates[8].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p3Wide, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[8].m_strDisplayName = "1 + 3 Wide";

            m_LayoutTemplates[9] = new LayoutDescription();
            m_LayoutTemplates[9].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p5, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[9].m_strDisplayName = "1 + 5";

            m_LayoutTemplates[10] = new LayoutDescription();
            m_LayoutTemplates[10].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p7, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[10].m_strDisplayName = "1 + 7";

            m_LayoutTemplates[11] = new LayoutDescription();
            m_LayoutTemplates[11].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p8Wide, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[11].m_strDisplayName = "1 + 8 wide";

            m_LayoutTemplates[12] = new LayoutDescription();
            m_LayoutTemplates[12].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p4Wide, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[12].m_strDisplayName = "2 x 4 wide";

            m_LayoutTemplates[13] = new LayoutDescription();
            m_LayoutTemplates[13].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p8, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[13].m_strDisplayName = "2 + 8";

            m_LayoutTemplates[14] = new LayoutDescription();
            m_LayoutTemplates[14].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x3Wide, VideoOS.RemoteClient.Application";
            m_LayoutTemplates[14].m_strDisplayName = "4 x 3 Wide";

            return m_LayoutTemplates;

        }

        // Retrieve camera location boundaries by layout name
        // Gets called by NetDVMSAdapter only
        static internal ViewLocation[] GetLocations(string strLayoutType)
        {
            // Matching is exact and case-sensitive on the full identifier string. An unknown or
            // null string falls through to the final null, so callers must check for it.
            ViewLocation[] locations = null;


            switch (strLayoutType)
            {
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1x1, VideoOS.RemoteClient.Application":
                    // Square grids are computed, so each call returns a new array.
                    return HomoLayout(1);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2x2, VideoOS.RemoteClient.Application":
                    return HomoLayout(2);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout3x3, VideoOS.RemoteClient.Application":
                    return HomoLayout(3);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x4, VideoOS.RemoteClient.Application":
                    return HomoLayout(4);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout5x5, VideoOS.RemoteClient.Application":
                    return HomoLayout(5);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout6x6, VideoOS.RemoteClient.Application":
                    return HomoLayout(6);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout7x7, VideoOS.RemoteClient.Application":
                    return HomoLayout(7);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout8x8, VideoOS.RemoteClient.Application":
                    return HomoLayout(8);

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p3Wide, VideoOS.RemoteClient.Application":      // 1 + 3 wide
                    // One cell covers the left two-thirds at full height, and three cells of
                    // one-third height stack in the right third, top to bottom. Thirds are written
                    // as 0.333 and 0.666, so neighbouring cells share identical edge values.
                    locations = new ViewLocation[4];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.666f, 1.0f);
                    locations[1] = new ViewLocation(0.666f, 0.0f, 1.0f, 0.333f);
                    locations[2] = new ViewLocation(0.666f, 0.333f, 1.0f, 0.666f);
                    locations[3] = new ViewLocation(0.666f, 0.666f, 1.0f, 1.0f);
                    return locations;

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p5, VideoOS.RemoteClient.Application":      // 1 + 5
                    // A two-thirds square at top left, two cells stacked to its right, and three
                    // cells across the bottom third, left to right.
                    locations = new ViewLocation[6];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.666f, 0.666f);
                    locations[1] = new ViewLocation(0.666f, 0.0f, 1.0f, 0.333f);
                    locations[2] = new ViewLocation(0.666f, 0.333f, 1.0f, 0.666f);
                    locations[3] = new ViewLocation(0.0f, 0.666f, 0.333f, 1.0f);
                    locations[4] = new ViewLocation(0.333f, 0.666f, 0.666f, 1.0f);
                    locations[5] = new ViewLocation(0.666f, 0.666f, 1.0f, 1.0f);
                    return locations;

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p7, VideoOS.RemoteClient.Application":      // 1 + 7
                    // A three-quarter square at top left, three quarter-size cells down the right
                    // side, and four cells across the bottom row; index 7 is the bottom-right
                    // corner cell.
                    locations = new ViewLocation[8];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.75f, 0.75f);
                    locations[1] = new ViewLocation(0.75f, 0.0f, 1.0f, 0.25f);
                    locations[2] = new ViewLocation(0.75f, 0.25f, 1.0f, 0.5f);
                    locations[3] = new ViewLocation(0.75f, 0.5f, 1.0f, 0.75f);
                    locations[4] = new ViewLocation(0.0f, 0.75f, 0.25f, 1.0f);
                    locations[5] = new ViewLocation(0.25f, 0.75f, 0.5f, 1.0f);
                    locations[6] = new ViewLocation(0.5f, 0.75f, 0.75f, 1.0f);
                    locations[7] = new ViewLocation(0.75f, 0.75f, 1.0f, 1.0f);
                    return locations;

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p8Wide, VideoOS.RemoteClient.Application":      // 1 + 8 wide
                    // Index 1 is the large middle cell, x 0.25 to 0.75 and y 0 to 0.666, and the
                    // other eight surround it. Indices 0 and 2 flank its top, 3 and 4 flank its
                    // lower part, and 5 to 8 run along the bottom.
                    locations = new ViewLocation[9];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.25f, 0.333f);
                    locations[1] = new ViewLocation(0.25f, 0.0f, 0.75f, 0.666f);
                    locations[2] = new ViewLocation(0.75f, 0.0f, 1.0f, 0.333f);
                    locations[3] = new ViewLocation(0.0f, 0.333f, 0.25f, 0.666f);
                    locations[4] = new ViewLocation(0.75f, 0.333f, 1.0f, 0.666f);
                    locations[5] = new ViewLocation(0.0f, 0.666f, 0.25f, 1.0f);
                    locations[6] = new ViewLocation(0.25f, 0.666f, 0.5f, 1.0f);
                    locations[7] = new ViewLocation(0.5f, 0.666f, 0.75f, 1.0f);
                    locations[8] = new ViewLocation(0.75f, 0.666f, 1.0f, 1.0f);
                    return locations;

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p4Wide, VideoOS.RemoteClient.Application":     // 2 + 4 wide
                    // Two half-width cells share the top two-thirds, and four quarter-width cells
                    // share the bottom third.
                    locations = new ViewLocation[6];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.5f, 0.666f);
                    locations[1] = new ViewLocation(0.5f, 0.0f, 1.0f, 0.666f);
                    locations[2] = new ViewLocation(0.0f, 0.666f, 0.25f, 1.0f);
                    locations[3] = new ViewLocation(0.25f, 0.666f, 0.5f, 1.0f);
                    locations[4] = new ViewLocation(0.5f, 0.666f, 0.75f, 1.0f);
                    locations[5] = new ViewLocation(0.75f, 0.666f, 1.0f, 1.0f);
                    return locations;

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p8, VideoOS.RemoteClient.Application":      // 2 + 8
                    // Two half-width cells fill the top half. Eight quarter cells fill the bottom
                    // half in two rows of four: indices 2 to 5, then 6 to 9.
                    locations = new ViewLocation[10];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.5f, 0.5f);
                    locations[1] = new ViewLocation(0.5f, 0.0f, 1.0f, 0.5f);
                    locations[2] = new ViewLocation(0.0f, 0.5f, 0.25f, 0.75f);
                    locations[3] = new ViewLocation(0.25f, 0.5f, 0.5f, 0.75f);
                    locations[4] = new ViewLocation(0.5f, 0.5f, 0.75f, 0.75f);
                    locations[5] = new ViewLocation(0.75f, 0.5f, 1.0f, 0.75f);
                    locations[6] = new ViewLocation(0.0f, 0.75f, 0.25f, 1.0f);
                    locations[7] = new ViewLocation(0.25f, 0.75f, 0.5f, 1.0f);
                    locations[8] = new ViewLocation(0.5f, 0.75f, 0.75f, 1.0f);
                    locations[9] = new ViewLocation(0.75f, 0.75f, 1.0f, 1.0f);
                    return locations;

                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x3Wide, VideoOS.RemoteClient.Application":     // 4 x 3 wide
                    // Four columns of width 0.25 and three rows of about one-third each, in
                    // row-major order, so row r, column c is index r * 4 + c.
                    locations = new ViewLocation[12];
                    locations[0] = new ViewLocation(0.0f, 0.0f, 0.25f, 0.333f);
                    locations[1] = new ViewLocation(0.25f, 0.0f, 0.5f, 0.333f);
                    locations[2] = new ViewLocation(0.5f, 0.0f, 0.75f, 0.333f);
                    locations[3] = new ViewLocation(0.75f, 0.0f, 1.0f, 0.333f);
                    locations[4] = new ViewLocation(0.0f, 0.333f, 0.25f, 0.666f);
                    locations[5] = new ViewLocation(0.25f, 0.333f, 0.5f, 0.666f);
                    locations[6] = new ViewLocation(0.5f, 0.333f, 0.75f, 0.666f);
                    locations[7] = new ViewLocation(0.75f, 0.333f, 1.0f, 0.666f);
                    locations[8] = new ViewLocation(0.0f, 0.666f, 0.25f, 1.0f);
                    locations[9] = new ViewLocation(0.25f, 0.666f, 0.5f, 1.0f);
                    locations[10] = new ViewLocation(0.5f, 0.666f, 0.75f, 1.0f);
                    locations[11] = new ViewLocation(0.75f, 0.666f, 1.0f, 1.0f);
                    return locations;
            }

            return null;
        }
    }
}
