/*
 * Three image kinds; Unknown is value 0, so it is the default.
 */
namespace SolneDor.BusinessLogic
{
    public enum ImageType { Unknown, Mobotix, NonMobotix };
}
