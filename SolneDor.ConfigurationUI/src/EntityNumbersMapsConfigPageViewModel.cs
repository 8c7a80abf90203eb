using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
   /// <summary>
   /// Maps variant of the entity numbers page; it lists the entities as the base page does but
   /// skips drawings.
   /// </summary>
   public class EntityNumbersMapsConfigPageViewModel : EntityNumbersConfigPageViewModel
   {
       /// <summary>
       /// The numbers the page shows and saves are the entity numbers' MapNumbers.
       /// </summary>
       protected override System.Collections.Generic.List<BusinessLogic.HeavyweightEntities.EntityNumberEntry> GetEntityNumbersList()
       {
           return ((BusinessLogic.HeavyweightEntities.EntityNumbers)LayerHeavyweightEntity).MapNumbers;
       }

      protected override EntityType GetEntityType()
      {
         return EntityType.sssEntityNumbersMaps;
      }

      protected override string GetPageCaption()
      {
         return Resource1.EntityNumbersMaps;
      }

      public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
      {
         base.UpdateViewModel(entityAgent, ignoreModified);
         // The base call has listed every entity, drawings included; the list below replaces them.
         EntityNumbers.Entries.Clear();

         var excludeEntityTypes = new List<EntityType> { EntityType.sssDrawing };
         // Runs after base loading so that the list from GetEntityNumbersList already exists when
         // these entries are added.
         EntityNumbers.AddEntries(LayerHeavyweightEntity.InstallationID, GetEntityNumbersList(), GetEntityType(), excludeEntityTypes);
      }
   }
}
