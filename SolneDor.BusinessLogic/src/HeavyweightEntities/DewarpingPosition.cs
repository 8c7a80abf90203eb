/*
 * Holds a pan, tilt and zoom position plus an array of SamsungPtzValue entries, with value-based
 * copying and equality. GetCopy builds a new instance with its own four-slot array holding the
 * same element values. Equals compares the three floats and the arrays element by element, and
 * GetHashCode folds the same fields so equal positions hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	[Serializable]
	public class DewarpingPosition : IEquatable<DewarpingPosition>
	{
		public float Pan;

		public float Tilt;

		public float Zoom;

		/// <summary>
		/// GetCopy reads exactly indexes 0 to 3, so this array must keep at least four slots.
		/// </summary>
		public SamsungPtzValue[] SamsungPTZValue = new SamsungPtzValue[4];

		public DewarpingPosition()
		{
		}

		public DewarpingPosition(float pan, float tilt, float zoom)
		{
			this.Pan = pan;
			this.Tilt = tilt;
			this.Zoom = zoom;
		}

		public DewarpingPosition GetCopy()
		{
			DewarpingPosition dewarpPosition = new DewarpingPosition();
			dewarpPosition.Pan = this.Pan;
			dewarpPosition.Tilt = this.Tilt;
			dewarpPosition.Zoom = this.Zoom;
			dewarpPosition.SamsungPTZValue = new SamsungPtzValue[4];
			dewarpPosition.SamsungPTZValue[0] = this.SamsungPTZValue[0];
			dewarpPosition.SamsungPTZValue[1] = this.SamsungPTZValue[1];
			dewarpPosition.SamsungPTZValue[2] = this.SamsungPTZValue[2];
			dewarpPosition.SamsungPTZValue[3] = this.SamsungPTZValue[3];
			return dewarpPosition;
		}

		public bool Equals(DewarpingPosition other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			// float.Equals, unlike ==, treats NaN as equal to NaN, which keeps equality consistent
			// with GetHashCode.
			bool equalPan = this.Pan.Equals(other.Pan);
			bool equalTilt = this.Tilt.Equals(other.Tilt);
			bool equalZoom = this.Zoom.Equals(other.Zoom);
			// SequenceEqual needs the same length and equal elements in the same order, using the
			// element type's default equality.
			bool equalSamsungPTZValue = Enumerable.SequenceEqual(this.SamsungPTZValue, other.SamsungPTZValue);
			return equalPan && equalTilt && equalZoom && equalSamsungPTZValue;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			// Because of this exact type check, a derived-class instance never equals a base
			// instance through this overload.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return this.Equals((DewarpingPosition)obj);
		}

		public override int GetHashCode()
		{
			int result = this.Pan.GetHashCode();
			result = (result * 397 ^ this.Tilt.GetHashCode());
			result = (result * 397 ^ this.Zoom.GetHashCode());
			// A null array contributes zero to the combined hash.
			int valuesHash = 0;
			if (SamsungPTZValue != null)
			{
				foreach (SamsungPtzValue value in SamsungPTZValue)
				{
					valuesHash = (valuesHash * 397 ^ EqualityComparer<SamsungPtzValue>.Default.GetHashCode(value));
				}
			}
			result = (result * 397 ^ valuesHash);
			return result;
		}
	}
}
