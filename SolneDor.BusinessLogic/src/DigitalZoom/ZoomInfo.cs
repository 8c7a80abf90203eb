/*
 * Holds a serializable digital zoom state, a negated top-left offset plus a zoom factor, which
 * ToRelativeZoomRect turns into a rectangle; equality compares both fields.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace SolneDor.BusinessLogic.DigitalZoom
{
	[Serializable]
	public class ZoomInfo : IEquatable<ZoomInfo>
	{
		/// <summary>
		/// Serialized as Center, though it stores the top-left with its sign flipped.
		/// </summary>
		[XmlElement(ElementName = "Center")] public Point InverseTopLeft = new Point(0, 0);

		public double ZoomFactor = 1;

		public ZoomInfo()
		{
		}

		public ZoomInfo(Point inverseTopLeft, double zoomFactor)
		{
			InverseTopLeft = inverseTopLeft;
			ZoomFactor = zoomFactor;
		}

		public ZoomInfo GetCopy()
		{
			var zoomInfo = new ZoomInfo();
			zoomInfo.InverseTopLeft = new Point(InverseTopLeft.X, InverseTopLeft.Y);
			zoomInfo.ZoomFactor = ZoomFactor;
			return zoomInfo;
		}

		/// <summary>
		/// zoom factors, positive topleft
		/// </summary>
		public Rect ToRelativeZoomRect()
		{
			// Example: offset (-0.25, -0.25) with factor 2 gives a rect at (0.25, 0.25) sized 0.5
			// by 0.5.
			return new Rect(-InverseTopLeft.X, -InverseTopLeft.Y, 1 / ZoomFactor, 1 / ZoomFactor);
		}

		#region Object Overrides

		#region IEquatable<ZoomInfo> Members

		public bool Equals(ZoomInfo other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			return InverseTopLeft.Equals(other.InverseTopLeft) && ZoomFactor.Equals(other.ZoomFactor);
		}

		#endregion

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// The exact type check stops a subclass from equaling a base instance.
			return obj.GetType() == GetType() && Equals((ZoomInfo) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Unchecked lets the 397 product wrap instead of throwing.
				return (InverseTopLeft.GetHashCode()*397) ^ ZoomFactor.GetHashCode();
			}
		}

		#endregion
	}
}
