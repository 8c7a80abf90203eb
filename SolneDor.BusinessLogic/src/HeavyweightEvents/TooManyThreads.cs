/*
 * Defines an event of type TooManyThreads: the parameterless constructor sets only the type, while
 * the other passes event, source and cause ids and the time to the base constructor.
 */
using System;
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
public class TooManyThreads : HeavyweightEvent
{

//----------------------------------------------------------------------

   public TooManyThreads()
   {
      Type = EventType.TooManyThreads;
   }

//----------------------------------------------------------------------

   public TooManyThreads (long eventID, long sourceID, long causeID, 
                                         DateTime time) 
      :  base( eventID, EventType.TooManyThreads, sourceID, causeID, time)

   {
      
   }

   /// <summary>
   /// The event carries no fields of its own, so nothing is added to its string form.
   /// </summary>
   protected override string GetAppendTextForToString()
   {
      return string.Empty;
   }
}
}
