/*
 * A numbered 2D vertex of an alert zone, filled from POINT attributes.
 */
namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    public class SafeZonePoint
    {
        public int Number;
        public int X, Y;
    }
}
