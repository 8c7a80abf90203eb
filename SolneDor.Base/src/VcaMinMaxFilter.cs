namespace SolneDor.Base
{
    using System.Windows;

    /// <summary>Defines VcaMinMaxFilter.</summary>
    public class VcaMinMaxFilter
    {
        #region Fields

        /// <summary>The far rectangle.</summary>
        public Rect FarRectangle;

        /// <summary>The near rectangle.</summary>
        public Rect NearRectangle;

        /// <summary>The use filter.</summary>
        public bool UseFilter;
        #endregion
    }
}
