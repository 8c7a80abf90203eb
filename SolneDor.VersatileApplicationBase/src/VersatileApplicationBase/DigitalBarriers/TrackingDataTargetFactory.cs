/*
 * Converts an analytics Actor into a TrackingDataTarget. It copies the display bounding box and
 * the ID, copies the trajectory into a new list, and maps the actor type to a classification.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.SafeZone.MetaData;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
   class TrackingDataTargetFactory
   {
      internal TrackingDataTarget CreateFromActor(Actor actor)
      {
         var result = new TrackingDataTarget
         {
            BoundingBox = actor.BoundingBoxToDisplay,
            HistoryPath = new List<System.Windows.Point>(actor.GraphicalTrajectory),
            Id = actor.Id
         };

         // Only the copy is reversed, so actor.GraphicalTrajectory keeps its order and the path
         // holds the same points in the opposite order.
         result.HistoryPath.Reverse();

         switch (actor.Type)
         {
            case ActorTypeEnum.Logo:
               result.ClassificationType = TrackingDataTargetClassification.LookedUpByVALogo;
               break;

            case ActorTypeEnum.Person:
            // TransferedPerson is classified the same as Person. Any type not listed maps to
            // Unknown.
            case ActorTypeEnum.TransferedPerson:
               result.ClassificationType = TrackingDataTargetClassification.LookedUpByVAPerson;
               break;

            default:
               result.ClassificationType = TrackingDataTargetClassification.Unknown;
               break;
         }
         return result;
      }
   }
}
