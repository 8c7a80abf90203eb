/*
 * Looks up a ShowableObject by id in a list and reports its real position and how many visible
 * entries come before it.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Controls.Helpers
{
  public static class ListVisibleIndexHelper
  {
    #region Public methods

    public static ShowableObjectMetaData GetShowableObjectMetaData (this List<ShowableObject> listOfShowableObjects, int id)
    {
      var metaData = new ShowableObjectMetaData
      {
        IdOfFoundObject = id
      };

      var indexOfEntry = listOfShowableObjects.FindIndex (column => column.Id == id);
      // Counts visible entries before the first match; if the id is absent it counts every visible
      // entry, e.g. visibility [true, false, true] with no match gives 2.
      var indexFromVisible = listOfShowableObjects.TakeWhile (column => !(column.Id == id)).Count (column => column.IsVisible);

      if (indexOfEntry != -1)
      {
        metaData.RealIndex = indexOfEntry;
        metaData.IsFound = true;
        metaData.FoundObject = listOfShowableObjects[indexOfEntry];
      }
      else
      {
        metaData.IsFound = false;
        // When nothing matches, the reported index is Count, the position just past the end.
        metaData.RealIndex = listOfShowableObjects.Count;
        metaData.FoundObject = null;
      }

      metaData.IndexFromVisible = indexFromVisible;

      return metaData;
    }

    #endregion
  }
}
