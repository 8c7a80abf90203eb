using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
   /// <summary>
   /// Webpages variant; it only supplies the entity type, the caption and the stored list to the base page.
   /// </summary>
   public class EntityNumbersWebpagesConfigPageViewModel : EntityNumbersConfigPageViewModel
   {
       /// <summary>
       /// The numbers the page shows and saves are the entity numbers' WebpageNumbers.
       /// </summary>
       protected override System.Collections.Generic.List<BusinessLogic.HeavyweightEntities.EntityNumberEntry> GetEntityNumbersList()
       {
           return ((BusinessLogic.HeavyweightEntities.EntityNumbers)LayerHeavyweightEntity).WebpageNumbers;
       }

      protected override EntityType GetEntityType()
      {
         return EntityType.sssEntityNumbersWebpages;
      }


      protected override string GetPageCaption()
      {
         return Resource1.EntityNumbersWebpages;
      }
   }
}
