namespace SolneDor.Base
{
    using System;
    using System.Windows;
    using System.Xml.Serialization;

    /// <summary>The vca tire.</summary>
    public class VcaTire
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Position then keeps the (-1, -1)
        /// marker meaning not placed.
        /// </summary>
        public VcaTire()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="VcaTire"/> class.</summary>
        /// <param name="p">The p.</param>
        /// <param name="type">The type.</param>
        public VcaTire(Point p, VcaCarTire type)
        {
            // The point is stored as given, with no check against the (-1, -1) marker.
            this.Position = p;
            this.Type = type;
        }

        #region Public Fields

        /// <summary>default the tire has no position set</summary>
        public Point Position = new Point(-1, -1);

        /// <summary>The type of the car.</summary>
        public VcaCarTire Type;
        #endregion
    }
}
