/*
 * Defines the fixed catalogue of grid layouts and turns a layout id into the rectangles of its
 * views. GetLayoutTemplates lists thirteen id and display-name pairs, and GetLocations maps
 * exactly those thirteen ids to arrays of ViewLocation, so any id taken from the catalogue
 * resolves to a geometry. HomoLayout computes the square grids, and every other grid is written
 * out by hand. Each rectangle is given as left, top, right and bottom fractions of the whole
 * layout area, from 0 to 1. Views are ordered row by row, left to right.
 */
using Ocularis;
using OcularisSharedTools;

namespace CayugaAdapter
{
    /// <summary>
    /// Stateless: both public entry points are static and build new arrays on every call, so a
    /// caller may modify what it receives without affecting later calls.
    /// </summary>
    public class CayugaLayoutTemplate
    {
        /// <summary>
        /// Returns a freshly built array of thirteen templates. The order here is only the listing
        /// order; GetLocations matches by id string, not by position. Display names read rows x
        /// columns, so "1 x 2" is one row of two side-by-side views, as the geometry in
        /// GetLocations shows.
        /// </summary>
        static public LayoutDescription[] GetLayoutTemplates()
        {
            // The array size must equal the number of entries filled below. A larger size would
            // leave null slots, and a smaller one throws IndexOutOfRangeException on the first
            // extra assignment.
            LayoutDescription[] layoutTemplates = new LayoutDescription[13];

            layoutTemplates[0] = new LayoutDescription();
            // Each id string must be spelled exactly like its case in GetLocations, because the
            // lookup there is a plain, case-sensitive string switch.
            layoutTemplates[0].m_strGuid = "ZaldaLia.ViewLayout1x1";
            layoutTemplates[0].m_strDisplayName = "1 x 1";

            layoutTemplates[1] = new LayoutDescription();
            layoutTemplates[1].m_strGuid = "ZaldaLia.ViewLayout2x2";
            layoutTemplates[1].m_strDisplayName = "2 x 2";
            layoutTemplates[2] = new LayoutDescription();
            layoutTemplates[2].m_strGuid = "ZaldaLia.ViewLayout3x3";
            layoutTemplates[2].m_strDisplayName = "3 x 3";
            layoutTemplates[3] = new LayoutDescription();
            layoutTemplates[3].m_strGuid = "ZaldaLia.ViewLayout4x4";
            layoutTemplates[3].m_strDisplayName = "4 x 4";

            // From here on the grids are not square, so GetLocations resolves each one case by
            // case instead of by formula.
            layoutTemplates[4] = new LayoutDescription();
            layoutTemplates[4].m_strGuid = "ZaldaLia.ViewLayout1x2";
            layoutTemplates[4].m_strDisplayName = "1 x 2";
            layoutTemplates[5] = new LayoutDescription();
            layoutTemplates[5].m_strGuid = "ZaldaLia.ViewLayout1x3";
            layoutTemplates[5].m_strDisplayName = "1 x 3";

            layoutTemplates[6] = new LayoutDescription();
            layoutTemplates[6].m_strGuid = "ZaldaLia.ViewLayout2x1";
            layoutTemplates[6].m_strDisplayName = "2 x 1";
            layoutTemplates[7] = new LayoutDescription();
            layoutTemplates[7].m_strGuid = "ZaldaLia.ViewLayout2x3";
            layoutTemplates[7].m_strDisplayName = "2 x 3";

            layoutTemplates[8] = new LayoutDescription();
            layoutTemplates[8].m_strGuid = "ZaldaLia.ViewLayout3x4";
            layoutTemplates[8].m_strDisplayName = "3 x 4";
            layoutTemplates[9] = new LayoutDescription();
            layoutTemplates[9].m_strGuid = "ZaldaLia.ViewLayout3x5";
            layoutTemplates[9].m_strDisplayName = "3 x 5";

            layoutTemplates[10] = new LayoutDescription();
            layoutTemplates[10].m_strGuid = "ZaldaLia.ViewLayout4x5";
            layoutTemplates[10].m_strDisplayName = "4 x 5";
            layoutTemplates[11] = new LayoutDescription();
            layoutTemplates[11].m_strGuid = "ZaldaLia.ViewLayout4x6";
            layoutTemplates[11].m_strDisplayName = "4 x 6";

            layoutTemplates[12] = new LayoutDescription();
            layoutTemplates[12].m_strGuid = "ZaldaLia.ViewLayout5x7";
            layoutTemplates[12].m_strDisplayName = "5 x 7";

            return layoutTemplates;
        }

        /// <summary>
        /// Maps a template id to the rectangles of its views, or returns null when the id is not
        /// one of the thirteen listed in GetLayoutTemplates. A null id matches no case and also
        /// returns null. The array length is rows times columns, for example 12 for the 3x4 id.
        /// Callers index the array by viewport number, so a number outside that range fails in the
        /// caller.
        /// </summary>
        internal static ViewLocation[] GetLocations(string strLayoutType)
        {
            // Only the hand-written cases use this; the square cases return straight from
            // HomoLayout.
            ViewLocation[] locations = null;

            switch (strLayoutType)
            {
                // Square grids go to HomoLayout with the side length. For example, 2x2 yields four
                // quarters in this order: (0,0,0.5,0.5), (0.5,0,1,0.5), (0,0.5,0.5,1) and
                // (0.5,0.5,1,1).
                case "ZaldaLia.ViewLayout1x1":
                    return HomoLayout(1);

                case "ZaldaLia.ViewLayout2x2":
                    return HomoLayout(2);

                case "ZaldaLia.ViewLayout3x3":
                    return HomoLayout(3);

                case "ZaldaLia.ViewLayout4x4":
                    return HomoLayout(4);

                case "ZaldaLia.ViewLayout1x2":
                    // One row of two: both views take the full height, the area is split at the
                    // horizontal midpoint, and the left view comes first.
                    locations = new ViewLocation[2];
                    locations[0] = new ViewLocation(0, 0, 0.5f, 1);
                    locations[1] = new ViewLocation(0.5f, 0, 1, 1);
                    return locations;

                case "ZaldaLia.ViewLayout1x3":
                    locations = new ViewLocation[3];
                    // Thirds are written as .333 and .666. Each view's right edge is the same
                    // literal as the next view's left edge, so neighbours meet without gap or
                    // overlap, and the last view ends at exactly 1.
                    locations[0] = new ViewLocation(0, 0, 0.333f, 1);
                    locations[1] = new ViewLocation(0.333f, 0, 0.666f, 1);
                    locations[2] = new ViewLocation(0.666f, 0, 1, 1);
                    return locations;

                case "ZaldaLia.ViewLayout2x1":
                    // Two rows of one: both views take the full width, the area is split at the
                    // vertical midpoint, and the top view comes first.
                    locations = new ViewLocation[2];
                    locations[0] = new ViewLocation(0, 0, 1, 0.5f);
                    locations[1] = new ViewLocation(0, 0.5f, 1, 1);
                    return locations;

                case "ZaldaLia.ViewLayout2x3":
                    // Two rows of three. Indices 0 to 2 are the top row and 3 to 5 the bottom row,
                    // so view n sits in row n / 3, column n % 3.
                    locations = new ViewLocation[6];
                    locations[0] = new ViewLocation(0f, 0f, .333f, .5f);
                    locations[1] = new ViewLocation(.333f, 0f, .666f, .5f);
                    locations[2] = new ViewLocation(.666f, 0f, 1f, .5f);
                    locations[3] = new ViewLocation(0, .5f, .333f, 1f);
                    locations[4] = new ViewLocation(.333f, .5f, .666f, 1f);
                    locations[5] = new ViewLocation(.666f, .5f, 1, 1f);
                    return locations;

                case "ZaldaLia.ViewLayout3x4":
                    // Three rows of four: column edges step by .25, and row edges use the same
                    // .333 and .666 thirds as above.
                    locations = new ViewLocation[12];
                    locations[0] = new ViewLocation(0f, 0f, .25f, .333f);
                    locations[1] = new ViewLocation(0.25f, 0f, .5f, .333f);
                    locations[2] = new ViewLocation(0.5f, 0f, .75f, .333f);
                    locations[3] = new ViewLocation(0.75f, 0f, 1f, .333f);
                    locations[4] = new ViewLocation(0f, .333f, .25f, .666f);
                    locations[5] = new ViewLocation(0.25f, .333f, .5f, .666f);
                    locations[6] = new ViewLocation(0.5f, .333f, .75f, .666f);
                    locations[7] = new ViewLocation(0.75f, .333f, 1f, .666f);
                    locations[8] = new ViewLocation(0f, .666f, .25f, 1f);
                    locations[9] = new ViewLocation(0.25f, .666f, .5f, 1f);
                    locations[10] = new ViewLocation(0.5f, .666f, .75f, 1f);
                    locations[11] = new ViewLocation(0.75f, .666f, 1f, 1f);
                    return locations;

                case "ZaldaLia.ViewLayout3x5":
                    // Three rows of five with columns stepping by .2, so index = row * 5 + column.
                    // For example, index 7 is row 1, column 2, at (.4, .333, .6, .666).
                    locations = new ViewLocation[15];
                    locations[0] = new ViewLocation(0f, 0f, .2f, .333f);
                    locations[1] = new ViewLocation(0.2f, 0f, .4f, .333f);
                    locations[2] = new ViewLocation(0.4f, 0f, .6f, .333f);
                    locations[3] = new ViewLocation(0.6f, 0f, 0.8f, .333f);
                    locations[4] = new ViewLocation(0.8f, 0f, 1f, .333f);

                    locations[5] = new ViewLocation(0f, .333f, .2f, .666f);
                    locations[6] = new ViewLocation(0.2f, .333f, .4f, .666f);
                    locations[7] = new ViewLocation(0.4f, .333f, .6f, .666f);
                    locations[8] = new ViewLocation(0.6f, .333f, 0.8f, .666f);
                    locations[9] = new ViewLocation(0.8f, .333f, 1f, .666f);

                    locations[10] = new ViewLocation(0f, .666f, .2f, 1);
                    locations[11] = new ViewLocation(0.2f, .666f, .4f, 1);
                    locations[12] = new ViewLocation(0.4f, .666f, .6f, 1);
                    locations[13] = new ViewLocation(0.6f, .666f, 0.8f, 1);
                    locations[14] = new ViewLocation(0.8f, .666f, 1f, 1);
                    return locations;

                case "ZaldaLia.ViewLayout4x5":
                    // Four rows of five: row edges step by .25 and column edges by .2, and bottom
                    // and right edges reach exactly 1.
                    locations = new ViewLocation[20];
                    locations[0] = new ViewLocation(0, 0, .2f, .25f);
                    locations[1] = new ViewLocation(0.2f, 0, .4f, .25f);
                    locations[2] = new ViewLocation(0.4f, 0, .6f, .25f);
                    locations[3] = new ViewLocation(0.6f, 0, .8f, .25f);
                    locations[4] = new ViewLocation(0.8f, 0, 1, .25f);

                    locations[5] = new ViewLocation(0, .25f, .2f, .5f);
                    locations[6] = new ViewLocation(0.2f, .25f, .4f, .5f);
                    locations[7] = new ViewLocation(0.4f, .25f, .6f, .5f);
                    locations[8] = new ViewLocation(0.6f, .25f, .8f, .5f);
                    locations[9] = new ViewLocation(0.8f, .25f, 1, .5f);

                    locations[10] = new ViewLocation(0, .5f, .2f, .75f);
                    locations[11] = new ViewLocation(0.2f, .5f, .4f, .75f);
                    locations[12] = new ViewLocation(0.4f, .5f, .6f, .75f);
                    locations[13] = new ViewLocation(0.6f, .5f, .8f, .75f);
                    locations[14] = new ViewLocation(0.8f, .5f, 1, .75f);

                    locations[15] = new ViewLocation(0, .75f, .2f, 1);
                    locations[16] = new ViewLocation(0.2f, .75f, .4f, 1);
                    locations[17] = new ViewLocation(0.4f, .75f, .6f, 1);
                    locations[18] = new ViewLocation(0.6f, .75f, .8f, 1);
                    locations[19] = new ViewLocation(0.8f, .75f, 1, 1);
                    return locations;

                case "ZaldaLia.ViewLayout4x6":
                    // Four rows of six: column edges advance by .166 from 0 to .83, and the last
                    // column runs from .83 to 1.
                    locations = new ViewLocation[24];
                    locations[0] = new ViewLocation(0f, 0f, .166f, .25f);
                    locations[1] = new ViewLocation(0.166f, 0f, .332f, .25f);
                    locations[2] = new ViewLocation(0.332f, 0f, .498f, .25f);
                    locations[3] = new ViewLocation(0.498f, 0f, .664f, .25f);
                    locations[4] = new ViewLocation(0.664f, 0, .83f, .25f);
                    locations[5] = new ViewLocation(0.83f, 0, 1, .25f);

                    locations[6] = new ViewLocation(0, .25f, .166f, .5f);
                    locations[7] = new ViewLocation(0.166f, .25f, .332f, .5f);
                    locations[8] = new ViewLocation(0.332f, .25f, .498f, .5f);
                    locations[9] = new ViewLocation(0.498f, .25f, .664f, .5f);
                    locations[10] = new ViewLocation(0.664f, .25f, .83f, .5f);
                    locations[11] = new ViewLocation(0.83f, .25f, 1, .5f);

                    locations[12] = new ViewLocation(0, .5f, .166f, .75f);
                    locations[13] = new ViewLocation(0.166f, .5f, .332f, .75f);
                    locations[14] = new ViewLocation(0.332f, .5f, .498f, .75f);
                    locations[15] = new ViewLocation(0.498f, .5f, .664f, .75f);
                    locations[16] = new ViewLocation(0.664f, .5f, .83f, .75f);
                    locations[17] = new ViewLocation(0.83f, .5f, 1, .75f);

                    locations[18] = new ViewLocation(0, .75f, .166f, 1);
                    locations[19] = new ViewLocation(0.166f, .75f, .332f, 1);
                    locations[20] = new ViewLocation(0.332f, .75f, .498f, 1);
                    locations[21] = new ViewLocation(0.498f, .75f, .664f, 1);
                    locations[22] = new ViewLocation(0.664f, .75f, .83f, 1);
                    locations[23] = new ViewLocation(0.83f, .75f, 1, 1);
                    return locations;

                case "ZaldaLia.ViewLayout5x7":
                    // Five rows of seven: rows step by .2, and every row repeats the same
                    // column-edge literals, so columns line up vertically across all five rows.
                    locations = new ViewLocation[35];
                    locations[0] = new ViewLocation(0f, 0f, .142f, .2f);
                    locations[1] = new ViewLocation(0.142f, 0f, .284f, .2f);
                    locations[2] = new ViewLocation(0.284f, 0f, .426f, .2f);
                    locations[3] = new ViewLocation(0.426f, 0f, .568f, .2f);
                    locations[4] = new ViewLocation(0.568f, 0f, 0.71f, .2f);
                    locations[5] = new ViewLocation(0.71f, 0f, 0.825f, .2f);
                    locations[6] = new ViewLocation(0.825f, 0f, 1f, .2f);

                    locations[7] = new ViewLocation(0f, .2f, .142f, .4f);
                    locations[8] = new ViewLocation(0.142f, .2f, .284f, .4f);
                    locations[9] = new ViewLocation(0.284f, .2f, .426f, .4f);
                    locations[10] = new ViewLocation(0.426f, .2f, .568f, .4f);
                    locations[11] = new ViewLocation(0.568f, .2f, 0.71f, .4f);
                    locations[12] = new ViewLocation(0.71f, .2f, 0.825f, .4f);
                    locations[13] = new ViewLocation(0.825f, .2f, 1f, .4f);

                    locations[14] = new ViewLocation(0f, .4f, .142f, .6f);
                    locations[15] = new ViewLocation(0.142f, .4f, .284f, .6f);
                    locations[16] = new ViewLocation(0.284f, .4f, .426f, .6f);
                    locations[17] = new ViewLocation(0.426f, .4f, .568f, .6f);
                    locations[18] = new ViewLocation(0.568f, .4f, 0.71f, .6f);
                    locations[19] = new ViewLocation(0.71f, .4f, 0.825f, .6f);
                    locations[20] = new ViewLocation(0.825f, .4f, 1f, .6f);

                    locations[21] = new ViewLocation(0f, .6f, .142f, .8f);
                    locations[22] = new ViewLocation(0.142f, .6f, .284f, .8f);
                    locations[23] = new ViewLocation(0.284f, .6f, .426f, .8f);
                    locations[24] = new ViewLocation(0.426f, .6f, .568f, .8f);
                    locations[25] = new ViewLocation(0.568f, .6f, 0.71f, .8f);
                    locations[26] = new ViewLocation(0.71f, .6f, 0.825f, .8f);
                    locations[27] = new ViewLocation(0.825f, .6f, 1f, .8f);
                    locations[28] = new ViewLocation(0f, .8f, .142f, 1);
                    locations[29] = new ViewLocation(0.142f, .8f, .284f, 1);
                    locations[30] = new ViewLocation(0.284f, .8f, .426f, 1);
                    locations[31] = new ViewLocation(0.426f, .8f, .568f, 1);
                    locations[32] = new ViewLocation(0.568f, .8f, 0.71f, 1);
                    locations[33] = new ViewLocation(0.71f, .8f, 0.825f, 1);
                    locations[34] = new ViewLocation(0.825f, .8f, 1f, 1);
                    return locations;
                // Any other id, including a differently cased spelling, falls through to null.
                // CayugaViewPort.Parse checks for null before indexing.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds an iSize by iSize grid by dividing the unit square and stores it row-major, so
        /// the cell in row j, column i lands at index j * iSize + i. For iSize = 3, j = 1 and i = 2
        /// give index 5, with left 2/3, top 1/3, bottom 2/3 and right forced to 1. An iSize of 0
        /// gives an empty array, and a negative value throws OverflowException when the array is
        /// created.
        /// </summary>
        private static ViewLocation[] HomoLayout(int iSize)
        {
            ViewLocation[] viewLocations = new ViewLocation[iSize * iSize];
            float left;
            float top;
            float bottom;
            float right;

            for (int j = 0; j < iSize; j++)
            {

                // The float cast prevents integer division, which would give 0 for every j below
                // iSize.
                top = (float)j / iSize;
                bottom = (float)(j + 1) / iSize;
                // Only the last row and last column are pinned to 1. Interior edges keep their
                // computed values, and since a row's bottom uses the same expression as the next
                // row's top, adjacent edges still coincide exactly.
                if (j == iSize - 1)
                    bottom = 1; // cover empty spaces for ratio not proportional to iSize

                for (int i = 0; i < iSize; i++)
                {
                    left = (float)i / iSize;
                    right = (float)(i + 1) / iSize;
                    if (i == iSize - 1)
                        right = 1; // cover empty spaces for ratio not proportional to iSize
                    
                    viewLocations[j * iSize + i] = new ViewLocation(left, top, right, bottom);
                }
            }

            return viewLocations;
        }
    }
}
