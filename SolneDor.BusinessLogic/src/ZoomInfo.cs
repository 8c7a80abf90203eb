/*
 * Stores a zoom state as a point, serialized under the element name Center, plus a zoom factor.
 * The defaults are the origin and a factor of 1, and equality compares both values.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic
{
	[Serializable]
	public class ZoomInfo : IEquatable<ZoomInfo>
	{
		[XmlElement(ElementName = "Center")]
		public Point InverseTopLeft = new Point(0, 0);

		public double ZoomFactor = 1;

		public ZoomInfo()
		{
		}
		public ZoomInfo(Point inverseTopLeft, double zoomFactor)
		{
			this.InverseTopLeft = inverseTopLeft;
			this.ZoomFactor = zoomFactor;
		}

		public ZoomInfo GetCopy()
		{
			return new ZoomInfo
			{
				InverseTopLeft = new Point(InverseTopLeft.X, InverseTopLeft.Y),
				ZoomFactor = ZoomFactor
			};
		}

		/// <summary>
		/// Negates the point for the top-left corner and uses 1 / ZoomFactor for width and height;
		/// e.g. (-0.25, -0.25) with factor 2 gives Rect(0.25, 0.25, 0.5, 0.5).
		/// </summary>
		public Rect ToRelativeZoomRect()
		{
			return new Rect(-InverseTopLeft.X, -InverseTopLeft.Y, 1 / ZoomFactor, 1 / ZoomFactor);
		}

		public bool Equals(ZoomInfo other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// Compares the doubles exactly, so nearly equal values are not equal.
			return InverseTopLeft.Equals(other.InverseTopLeft) && ZoomFactor.Equals(other.ZoomFactor);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return Equals((ZoomInfo)obj);
		}

		public override int GetHashCode()
		{
			return InverseTopLeft.GetHashCode() * 397 ^ ZoomFactor.GetHashCode();
		}
	}
}
