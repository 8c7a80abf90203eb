/*
 * Holds serializable camera mounting and lens settings, with chip size starting from a text
 * resource value.
 */
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  [System.Serializable]
  public class CameraPhysics
  {
    public int CameraAngle;
    public double CameraHeight;
    public double FocalLength;
    public string ChipSize = Resource1.CameraPhysics_ChipSize_Half;
  }
}
