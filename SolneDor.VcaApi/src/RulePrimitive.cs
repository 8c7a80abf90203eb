using System.Windows;
using System.Collections.Generic;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// This class is the base of all 'graphical' rules which may be
    /// visualized by SolneDor VCA Software Layer.
    /// </summary>
    public class RulePrimitive
    {
        //Drawing information of the Rule

        public List<Point> PolyPoints = new List<Point>();
    }
}
