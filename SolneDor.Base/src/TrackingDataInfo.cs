namespace SolneDor.Base
{
   /// <summary>
   /// A global piece of information from tracking, kept in TrackingDataContainer.Infos.
   /// </summary>
   [System.Serializable]
   public class TrackingDataInfo
   {
   }
}
