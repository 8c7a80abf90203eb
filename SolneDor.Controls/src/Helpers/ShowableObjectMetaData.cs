/*
 * Holds the result of GetShowableObjectMetaData: whether the id matched, its real and visible-only
 * indices, and the object.
 */
using SolneDor.Base;

namespace SolneDor.Controls.Helpers
{
  public class ShowableObjectMetaData
  {
    public bool IsFound { get; set; }

    public int RealIndex { get; set; }

    public int IndexFromVisible { get; set; }

    public ShowableObject FoundObject { get; set; }

    public int IdOfFoundObject { get; set; }
  }
}
