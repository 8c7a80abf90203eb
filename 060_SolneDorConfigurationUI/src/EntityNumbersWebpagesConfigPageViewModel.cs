using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
   /// <summary>
   /// Webpages variant; it only supplies the entity type and the caption to the base page.
   /// </summary>
   public class EntityNumbersWebpagesConfigPageViewModel : EntityNumbersConfigPageViewModel
   {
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
