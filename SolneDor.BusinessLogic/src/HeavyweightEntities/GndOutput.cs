using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
   /// <summary>
   /// This GND Output class used to represent abstracted data from the BDP file to
   /// make a direct Outgoing GND event on the EBuilder Event Manager
   /// </summary>
    public class GNDOutput : ActionEntity, IGNDPort
    {
      /// <summary>
      /// Sends over TCP with an ASCII value by default, and the HEX payload starts empty.
      /// </summary>
      public string NetworkProtocol { get; set; } = GNDEntity.NETWORKPROTOCOLTCP;

      public string ConnectTo { get; set; }
      public int ListenerPort { get; set; }
      public string User { get; set; }
      public string Password { get; set; }
      public string ValueType { get; set; } = GNDEntity.VALUETYPEASCII;
      public string ValueASCII { get; set; }
      public byte[] ValueHEX { get; set; } = Array.Empty<byte>();
      public int OutputNumber { get; set; }
      int IGNDPort.Number { get { return OutputNumber; } set { OutputNumber = value; } }

      public GNDOutput() : this(-1,"unnamed")
      {
      }

      /// <summary>
      /// Defaults to media ID 3003, the same as Email.
      /// </summary>
      public GNDOutput(long id, string name) : this(id, name, 3003)
      {
      }
    
      /// <param name="id">The entity ID (not -1).</param>
      /// <param name="name">Description of the action.</param>
      /// <param name="mediaID">The short cut ID.</param>
      public GNDOutput(long id, string name, long mediaID) : base(id, name, EntityType.GNDOutput, mediaID)
      {
      }
   }
}
