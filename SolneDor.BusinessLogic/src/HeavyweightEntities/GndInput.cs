using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
   /// <summary>
   /// This GND Input class used to represent abstracted data from the BDP file to
   /// make a direct Incoming GND Input event on the EBuilder Event Manager
   /// </summary>
    public class GNDInput : TriggerEntity, IGNDPort
    {       
      public string NetworkProtocol { get; set; } = GNDEntity.NETWORKPROTOCOLTCP;
      /// <summary>
      /// Uses TCP and ASCII by default, with an empty HEX payload.
      /// </summary>
      public long DeadTime { get; set; } = 50000;
      public string ConnectTo { get; set; }
      public int ListenerPort { get; set; }
      public string User { get; set; }
      public string Password { get; set; }
      public string ValueType { get; set; } = GNDEntity.VALUETYPEASCII;
      public string ValueASCII { get; set; }
      public byte[] ValueHEX { get; set; } = Array.Empty<byte>();
      public string ControlCharacter { get; set; } = GNDEntity.CONTROLCHARACTERNONE;
      public int InputNumber { get; set; }
      int IGNDPort.Number { get { return InputNumber; } set { InputNumber = value; } }
      public GNDInput() : this(-1,"unnamed")
      {
      }

      public GNDInput(long id,string name) : this(id, name, 3004)
      {
      }

      /// <summary>
      /// Sets the ASCII value to match and the port to listen on.
      /// </summary>
      public GNDInput(long id, string name, string ValueASCII, int port) : this(id, name, 3004)
      {
            this.ValueASCII = ValueASCII;
            this.ListenerPort = port;
      }
    
      /// <param name="id">The entity ID (not -1).</param>
      /// <param name="name">Description of the action.</param>
      /// <param name="mediaID">The short cut ID.</param>
      public GNDInput(long id, string name, long mediaID) : base(id, name, EntityType.GNDInput, mediaID)
      {
      }
    }
}
