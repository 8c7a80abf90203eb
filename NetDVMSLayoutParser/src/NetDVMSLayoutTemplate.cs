/*
 * Turns layout type strings into arrays of view rectangles and lists the available layout
 * templates. GetLayoutTemplates returns 15 descriptions, and the type strings in their m_strGuid
 * fields match, one for one, the 15 cases that GetLocations handles. All coordinates are fractions
 * of the whole area, from 0 to 1. Each rectangle is given as start X, start Y, end X, end Y, and
 * rectangles are listed row by row from top to bottom. Square grids are computed by HomoLayout,
 * while the other layouts use fixed values in which thirds are written as 0.333 and 0.666.
 */
using Ocularis;


namespace NetDVMSLayoutParser
{
    public class NetDVMSLayoutTemplate
    {
        /// <summary>
        /// GIve a homogene grid and return the coordinates
        /// </summary>
        /// <param name="iSize">Size of grid</param>
        /// <returns></returns>
        static private ViewLocation[] HomoLayout(int iSize)
        {
            // iSize x iSize
            float startX, endX, startY, endY;

            ViewLocation[] ret = new ViewLocation[iSize * iSize];
            for (int i = 0; i < iSize; i++)
            {
                startY = (float)i / (float)iSize;
                endY = (float)(i + 1) / (float)iSize;
                // The last row and column end at exactly 1.0, so float division cannot leave a gap
                // at the far edge.
                if (i == iSize - 1)
                    endY = 1.0f;
                for (int j = 0; j < iSize; j++)
                {
                    startX = (float)j / (float)iSize;
                    endX = (float)(j + 1) / (float)iSize;
                    if (j == iSize - 1)
                        endX = 1.0f; ;
                    ret[i * iSize + j] = new ViewLocation(startX, startY, endX, endY);
                }
            }
            return (ret);
        }

        /// <summary>
        /// Each call builds new objects, so callers may change the returned descriptions without
        /// affecting later calls.
        /// </summary>
        static public LayoutDescription[] GetLayoutTemplates()
        {
            // The array length must match the number of entries filled below, or the unfilled
            // slots stay null.
            LayoutDescription[] ret = new LayoutDescription[15];

            ret[0] = new LayoutDescription();
            ret[0].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1x1, VideoOS.RemoteClient.Application";
            ret[0].m_strDisplayName = "1 x 1";

            ret[1] = new LayoutDescription();
            ret[1].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2x2, VideoOS.RemoteClient.Application";
            ret[1].m_strDisplayName = "2 x 2";

            ret[2] = new LayoutDescription();
            ret[2].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout3x3, VideoOS.RemoteClient.Application";
            ret[2].m_strDisplayName = "3 x 3";

            ret[3] = new LayoutDescription();
            ret[3].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x4, VideoOS.RemoteClient.Application";
            ret[3].m_strDisplayName = "4 x 4";

            ret[4] = new LayoutDescription();
            ret[4].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout5x5, VideoOS.RemoteClient.Application";
            ret[4].m_strDisplayName = "5 x 5";

            ret[5] = new LayoutDescription();
            ret[5].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout6x6, VideoOS.RemoteClient.Application";
            ret[5].m_strDisplayName = "6 x 6";

            ret[6] = new LayoutDescription();
            ret[6].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout7x7, VideoOS.RemoteClient.Application";
            ret[6].m_strDisplayName = "7 x 7";

            ret[7] = new LayoutDescription();
            ret[7].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout8x8, VideoOS.RemoteClient.Application";
            ret[7].m_strDisplayName = "8 x 8";

            ret[8] = new LayoutDescription();
            ret[8].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p3Wide, VideoOS.RemoteClient.Application";
            ret[8].m_strDisplayName = "1 + 3 Wide";

            ret[9] = new LayoutDescription();
            ret[9].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p5, VideoOS.RemoteClient.Application";
            ret[9].m_strDisplayName = "1 + 5";

            ret[10] = new LayoutDescription();
            ret[10].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p7, VideoOS.RemoteClient.Application";
            ret[10].m_strDisplayName = "1 + 7";

            ret[11] = new LayoutDescription();
            ret[11].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p8Wide, VideoOS.RemoteClient.Application";
            ret[11].m_strDisplayName = "1 + 8 wide";

            ret[12] = new LayoutDescription();
            ret[12].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p4Wide, VideoOS.RemoteClient.Application";
            ret[12].m_strDisplayName = "2 x 4 wide";

            ret[13] = new LayoutDescription();
            ret[13].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p8, VideoOS.RemoteClient.Application";
            ret[13].m_strDisplayName = "2 + 8";

            ret[14] = new LayoutDescription();
            ret[14].m_strGuid = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x3Wide, VideoOS.RemoteClient.Application";
            ret[14].m_strDisplayName = "4 x 3 Wide";
            return (ret);
        }

        /// <summary>
        /// Get location of viewports
        /// </summary>
        /// <param name="strLayoutType">Layout type</param>
        /// <returns></returns>
        static internal ViewLocation[] GetLocations(string strLayoutType)
        {
            ViewLocation[] ret = null;
            switch (strLayoutType)
            {
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1x1, VideoOS.RemoteClient.Application":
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
                // One cell two thirds wide and full height on the left, and three cells stacked in
                // the right third.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p3Wide, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[4];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.666f, 1.0f);
                    ret[1] = new ViewLocation(0.666f, 0, 1.0f, 0.333f);
                    ret[2] = new ViewLocation(0.666f, 0.333f, 1.0f, 0.666f);
                    ret[3] = new ViewLocation(0.666f, 0.666f, 1.0f, 1.0f);
                    return ret;
                // One cell of two thirds by two thirds at top left, two cells down the right, and
                // three cells across the bottom third.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p5, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[6];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.666f, 0.666f);
                    ret[1] = new ViewLocation(0.666f, 0, 1.0f, 0.333f);
                    ret[2] = new ViewLocation(0.666f, 0.333f, 1.0f, 0.666f);
                    ret[3] = new ViewLocation(0.0f, 0.666f, 0.333f, 1.0f);
                    ret[4] = new ViewLocation(0.333f, 0.666f, 0.666f, 1.0f);
                    ret[5] = new ViewLocation(0.666f, 0.666f, 1.0f, 1.0f);
                    return ret;
                // One cell of three quarters by three quarters, three cells in the right column,
                // and four across the bottom row, with index 7 as the bottom-right corner.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p7, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[8];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.75f, 0.75f);
                    ret[1] = new ViewLocation(0.75f, 0, 1.0f, 0.25f);
                    ret[2] = new ViewLocation(0.75f, 0.25f, 1.0f, 0.50f);
                    ret[3] = new ViewLocation(0.75f, 0.50f, 1.0f, 0.75f);
                    ret[4] = new ViewLocation(0.0f, 0.75f, 0.25f, 1.0f);
                    ret[5] = new ViewLocation(0.25f, 0.75f, 0.5f, 1.0f);
                    ret[6] = new ViewLocation(0.5f, 0.75f, 0.75f, 1.0f);
                    ret[7] = new ViewLocation(0.75f, 0.75f, 1.0f, 1.0f);
                    return ret;
                // One centre cell half wide and two thirds tall, with two flanking cells on each
                // side and four quarter-width cells across the bottom. Listed row by row, the
                // large cell is index 1.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1p8Wide, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[9];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.25f, 0.333f);
                    ret[1] = new ViewLocation(0.25f, 0, 0.75f, 0.666f);
                    ret[2] = new ViewLocation(0.75f, 0, 1.0f, 0.333f);
                    ret[3] = new ViewLocation(0.0f, 0.333f, 0.25f, 0.666f);
                    ret[4] = new ViewLocation(0.75f, 0.333f, 1.0f, 0.666f);
                    ret[5] = new ViewLocation(0.0f, 0.666f, 0.25f, 1.0f);
                    ret[6] = new ViewLocation(0.25f, 0.666f, 0.5f, 1.0f);
                    ret[7] = new ViewLocation(0.5f, 0.666f, 0.75f, 1.0f);
                    ret[8] = new ViewLocation(0.75f, 0.666f, 1.0f, 1.0f);
                    return ret;
                // Two half-width cells fill the top two thirds, and four quarter-width cells fill
                // the bottom third.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p4Wide, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[6];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.5f, 0.666f);
                    ret[1] = new ViewLocation(0.5f, 0, 1.0f, 0.666f);
                    ret[2] = new ViewLocation(0.0f, 0.666f, 0.25f, 1.0f);
                    ret[3] = new ViewLocation(0.25f, 0.666f, 0.5f, 1.0f);
                    ret[4] = new ViewLocation(0.5f, 0.666f, 0.75f, 1.0f);
                    ret[5] = new ViewLocation(0.75f, 0.666f, 1.0f, 1.0f);
                    return ret;
                // Two half-width cells fill the top half, and two rows of four quarter-width cells
                // fill the rest.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2p8, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[10];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.5f, 0.5f);
                    ret[1] = new ViewLocation(0.5f, 0, 1.0f, 0.5f);
                    ret[2] = new ViewLocation(0.0f, 0.5f, 0.25f, 0.75f);
                    ret[3] = new ViewLocation(0.25f, 0.5f, 0.5f, 0.75f);
                    ret[4] = new ViewLocation(0.5f, 0.5f, 0.75f, 0.75f);
                    ret[5] = new ViewLocation(0.75f, 0.5f, 1.0f, 0.75f);
                    ret[6] = new ViewLocation(0.0f, 0.75f, 0.25f, 1.0f);
                    ret[7] = new ViewLocation(0.25f, 0.75f, 0.5f, 1.0f);
                    ret[8] = new ViewLocation(0.5f, 0.75f, 0.75f, 1.0f);
                    ret[9] = new ViewLocation(0.75f, 0.75f, 1.0f, 1.0f);
                    return ret;
                // A grid four columns wide by three rows tall is written out in full because
                // HomoLayout only makes square grids.
                case "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout4x3Wide, VideoOS.RemoteClient.Application":
                    ret = new ViewLocation[12];
                    ret[0] = new ViewLocation(0.0f, 0.0f, 0.25f, 0.333f);
                    ret[1] = new ViewLocation(0.25f, 0.0f, 0.5f, 0.333f);
                    ret[2] = new ViewLocation(0.5f, 0.0f, 0.75f, 0.333f);
                    ret[3] = new ViewLocation(0.75f, 0.0f, 1.0f, 0.333f);
                    ret[4] = new ViewLocation(0.0f, 0.333f, 0.25f, 0.666f);
                    ret[5] = new ViewLocation(0.25f, 0.333f, 0.5f, 0.666f);
                    ret[6] = new ViewLocation(0.5f, 0.333f, 0.75f, 0.666f);
                    ret[7] = new ViewLocation(0.75f, 0.333f, 1.0f, 0.666f);
                    ret[8] = new ViewLocation(0.0f, 0.666f, 0.25f, 1.0f);
                    ret[9] = new ViewLocation(0.25f, 0.666f, 0.5f, 1.0f);
                    ret[10] = new ViewLocation(0.5f, 0.666f, 0.75f, 1.0f);
                    ret[11] = new ViewLocation(0.75f, 0.666f, 1.0f, 1.0f);
                    return ret;
            }
            return null;
        }

    }

}
