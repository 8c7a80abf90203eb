/*
 * Decides whether two map elements count as the same for change detection. It compares the ID
 * first, then the field-of-view settings, then the polygon data, and last the position, size,
 * rotation and display flags, stopping at the first difference. The hash uses the ID alone, which
 * stays consistent with Equals because elements that compare equal always share an ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public class MapElementEqualityComparer : IEqualityComparer<MapElement>
    {
        public bool Equals(MapElement x, MapElement y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            // The XOR is true when exactly one side is null, so a null never equals a non-null
            // element, and the member accesses below never see a null.
            if ((x == null) ^ (y == null))
            {
                return false;
            }

            if (x.ID != y.ID)
            {
                return false;
            }

            if (!EqualsFieldOfView(x, y))
            {
                return false;
            }

            if (!EqualsPolygon(x, y))
            {
                return false;
            }

            return EqualsOtherValues(x, y);
        }

        private bool EqualsOtherValues(MapElement x, MapElement y)
        {
            return x.LockRotationAngles == y.LockRotationAngles &&
                   x.Mirrored == y.Mirrored &&
                   x.ShowFieldOfView == y.ShowFieldOfView &&
                   x.ShowLabelAlways == y.ShowLabelAlways &&
                   x.IconRotationAngle.Equals(y.IconRotationAngle) &&
                   x.RotationAngle.Equals(y.RotationAngle) &&
                   x.Size.Equals(y.Size) &&
                   x.X.Equals(y.X) &&
                   x.Y.Equals(y.Y);
        }

        /// <summary>
        /// Two null point lists match through the reference test, while a null list never matches a
        /// non-null one.
        /// </summary>
        private bool EqualsPolygon(MapElement x, MapElement y)
        {
            // PolygonPoints is compared point by point, so equal points in different lists match.
            return x.IsArea == y.IsArea &&
                   x.PolygonColor == y.PolygonColor &&
                   (x.PolygonPoints == y.PolygonPoints ||
                    (x.PolygonPoints != null && y.PolygonPoints != null &&
                     x.PolygonPoints.SequenceEqual(y.PolygonPoints)));
        }

        private bool EqualsFieldOfView(MapElement x, MapElement y)
        {
            return x.FieldOfView.Equals(y.FieldOfView) &&
                   x.FieldOfViewTransparency == y.FieldOfViewTransparency &&
                   x.FieldOfViewColor == y.FieldOfViewColor &&
                   x.FieldOfViewInnerRadius.Equals(y.FieldOfViewInnerRadius) &&
                   x.FieldOfViewOuterRadius.Equals(y.FieldOfViewOuterRadius);
        }

        /// <summary>
        /// A null element hashes to 0.
        /// </summary>
        public int GetHashCode(MapElement obj)
        {
            return obj == null ? 0 : obj.ID.GetHashCode();
        }
    }
}
