/*
 * Values for ISequence.ImageType; Unknown is first, so it is the default.
 */
namespace SolneDor.BusinessLogic.ViewerCore
{
    public enum ImageType
    {
        Unknown,
        Mobotix,
        NonMobotix
    }
}
