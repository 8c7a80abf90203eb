/*
 * Describes one tile of a grid layout: its cell position and span, floating-point X, Y, Width and
 * Height, the content it shows (installation GUID plus ID), a digital preset, and audio and
 * archive options. Equality is split into placement (EqualsDimensionAndPosition) and content
 * (EqualsContent) so callers can test either alone. CompareTo orders tiles row by row,
 * IntersectWith tests cell overlap, and the static helpers turn a tile into a linear position and
 * back into a list index. GridElementPositionInGridComparer lets hash-based collections treat
 * tiles at the same place as duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class GridElement : IComparable
    {
        /// <summary>The position of a tile in its layout, counted in rows from the top left.</summary>
        public static long CalculateLayerPosition(GridElement targetElement, List<GridElement> gridElements)
        {
            return GridLayerEntity.CalculateLayerPosition(targetElement, gridElements);
        }

        /// <summary>The index in the list of the tile at a position, -1 if none is there.</summary>
        public static long FindIndexForPosition(long position, List<GridElement> gridElements)
        {
            // Runs the position calculation for each tile until one matches. When none does,
            // FirstOrDefault yields null and IndexOf of null returns -1, as long as the list holds
            // no null entries.
            return gridElements.IndexOf(gridElements.FirstOrDefault(gridElement => CalculateLayerPosition(gridElement, gridElements) == position));
        }

        public int ColumIndex;

        public int ColumSpan;

        public DigitalPresetPosition DigitalPresetPosition;

        public long DigitalPresetID = -1;

        public float Height;

        public long ID;

        public Guid InstallationID;

        public int RowIndex;

        public int RowSpan;

        /// <summary>
        /// Stays true for tiles made by the parameterless constructor and becomes false in the
        /// positional constructors.
        /// </summary>
        public bool IsV5 = true;

        public float Width;

        public float X;

        public float Y;

        public bool IsMuted { get; set; }

        public bool IsAudioOnly { get; set; }

        public bool IsArchiveElement { get; set; }

        public long ArchiveTileStartDeltaSeconds { get; set; } = 30;

        public long ArchiveStartTime { get; set; } = -1;
        public float ArchivePlaybackSpeed { get; set; }

        public string BorderColor { get; set; } = string.Empty;

        /// <summary>
        /// Builds an empty tile: empty installation GUID and ID 0, so IsEmpty returns true, at cell
        /// 0,0 with span 1 by 1.
        /// </summary>
        public GridElement()
        {
            InstallationID = Guid.Empty;
            ID = 0;
            ColumIndex = 0;
            RowIndex = 0;
            ColumIndex = 0;
            ColumSpan = 1;
            RowSpan = 1;
        }

        public GridElement(Guid installationID, long id, int colum, int row, int columSpan, int rowSpan)
        {
            InstallationID = installationID;
            ID = id;
            RowIndex = row;
            RowSpan = rowSpan;
            ColumIndex = colum;
            ColumSpan = columSpan;
            IsV5 = false;
        }

        /// <summary>
        /// Shorthand for a 1 by 1 tile; it chains to the full constructor and so also clears IsV5.
        /// </summary>
        public GridElement(Guid installationID, long id, int colum, int row) : this(installationID, id, colum, row, 1, 1) { }

        public override string ToString()
        {
            return ID.ToString();
        }

        /// <summary>
        /// Requires both the placement and the content to match; the content check treats the
        /// digital preset loosely, see IsSameIsDigitalPreset.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is GridElement))
            {
                return false;
            }

            if (!EqualsDimensionAndPosition(obj))
            {
                return false;
            }

            if (!EqualsContent(obj))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Built only from fields that Equals compares exactly; the preset, which a tile without
        /// one (-1) matches, and IsV5, which Equals does not compare, stay out.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = ColumIndex;
            hashCode = (hashCode * 397) ^ ColumSpan;
            hashCode = (hashCode * 397) ^ ID.GetHashCode();
            hashCode = (hashCode * 397) ^ InstallationID.GetHashCode();
            hashCode = (hashCode * 397) ^ RowIndex;
            hashCode = (hashCode * 397) ^ RowSpan;
            hashCode = (hashCode * 397) ^ IsMuted.GetHashCode();
            hashCode = (hashCode * 397) ^ IsAudioOnly.GetHashCode();
            hashCode = (hashCode * 397) ^ ArchiveTileStartDeltaSeconds.GetHashCode();
            hashCode = (hashCode * 397) ^ IsArchiveElement.GetHashCode();
            return hashCode;
        }

        public bool EqualsDimensionAndPosition(object obj)
        {
            var otherGridElement = obj as GridElement;

            if (otherGridElement == null)
            {
                return false;
            }

            if (ColumIndex != otherGridElement.ColumIndex)
            {
                return false;
            }

            if (RowIndex != otherGridElement.RowIndex)
            {
                return false;
            }

            if (ColumSpan != otherGridElement.ColumSpan)
            {
                return false;
            }

            return RowSpan == otherGridElement.RowSpan;
        }

        /// <summary>
        /// Compares what the tile shows and how: source, audio flags, archive settings, preset and
        /// border colour, but not X, Y, Width, Height, IsV5, ArchiveStartTime or
        /// ArchivePlaybackSpeed.
        /// </summary>
        public bool EqualsContent(object obj)
        {
            var otherGridElement = obj as GridElement;

            if (otherGridElement == null)
            {
                return false;
            }

            if (!InstallationID.Equals(otherGridElement.InstallationID))
            {
                return false;
            }

            if (ID != otherGridElement.ID)
            {
                return false;
            }

            if (IsAudioOnly != otherGridElement.IsAudioOnly)
            {
                return false;
            }

            if (IsMuted != otherGridElement.IsMuted)
            {
                return false;
            }

            if (IsArchiveElement != otherGridElement.IsArchiveElement)
            {
                return false;
            }

            if (ArchiveTileStartDeltaSeconds != otherGridElement.ArchiveTileStartDeltaSeconds)
            {
                return false;
            }

            if (!IsSameIsDigitalPreset(otherGridElement))
            {
                return false;
            }

            if (BorderColor != otherGridElement.BorderColor)
            {
                return false;
            }

            return true;
        }

        private bool IsSameIsDigitalPreset(GridElement gridElement)
        {
            // If either tile has no preset (-1), the preset is ignored and they match. With two
            // presets the IDs must agree, and the positions are compared only when this tile has
            // one.
            if (DigitalPresetID != -1 && gridElement.DigitalPresetID != -1)
            {
                if (DigitalPresetID != gridElement.DigitalPresetID)
                {
                    return false;
                }

                if (DigitalPresetPosition != null && !DigitalPresetPosition.Equals(gridElement.DigitalPresetPosition))
                {
                    return false;
                }
            }
            return true;
        }

        public int CompareTo(object obj)
        {
            // A null or non-tile argument sorts before this tile. Otherwise rows decide first,
            // then columns, so tile (row 0, column 3) sorts before (row 1, column 0), and tiles at
            // the same cell compare 0 whatever their spans.
            var other = obj as GridElement;

            if (other == null)
            {
                return 1;
            }

            if (RowIndex > other.RowIndex)
            {
                return 1;
            }

            if (RowIndex < other.RowIndex)
            {
                return -1;
            }

            if (ColumIndex > other.ColumIndex)
            {
                return 1;
            }

            if (ColumIndex < other.ColumIndex)
            {
                return -1;
            }

            return 0;
        }

        public bool IntersectWith(object obj)
        {
            var other = obj as GridElement;

            if (other == null)
            {
                return false;
            }

            // Spans are half-open: a tile at column 0 with span 2 covers columns 0 and 1, so
            // against a tile at column 2 the test 0 + 2 > 2 fails and the neighbours do not
            // intersect.
            return ColumIndex < other.ColumIndex + other.ColumSpan &&
                ColumIndex + ColumSpan > other.ColumIndex &&
                RowIndex < other.RowIndex + other.RowSpan &&
                RowIndex + RowSpan > other.RowIndex;
        }

        public bool IsEmpty()
        {
            // Both conditions are needed; a tile with an ID but no installation, or the reverse,
            // is not empty.
            return InstallationID.Equals(Guid.Empty) && ID <= 0;
        }
    }

    /// <summary>
    /// Treats tiles as equal when column, row and both spans match, ignoring what they show.
    /// </summary>
    public class GridElementPositionInGridComparer : IEqualityComparer<GridElement>
    {
        public bool Equals(GridElement firstGridElement, GridElement otherGridElement)
        {
            if (firstGridElement.ColumIndex != otherGridElement.ColumIndex ||
                firstGridElement.ColumSpan != otherGridElement.ColumSpan)
            {
                return false;
            }

            return firstGridElement.RowIndex == otherGridElement.RowIndex &&
                firstGridElement.RowSpan == otherGridElement.RowSpan;
        }

        public int GetHashCode(GridElement obj)
        {
            // A plain sum, so different placements can collide: column 1 row 0 and column 0 row 1
            // with unit spans both give 3. Equal placements always give equal sums, as Equals
            // requires.
            return (obj.ColumIndex + obj.ColumSpan + obj.RowIndex + obj.RowSpan).GetHashCode();
        }
    }
}
