/*
 * Defines a client event carrying an Active Directory user name, and an LPR data-changed event
 * derived from it whose ChangeDefinition code says which kind of LPR data changed. The
 * parameterless constructors set the event type themselves, while the others pass it to the
 * HeavyweightEvent base. ToString turns the code into readable text, and the appended text is
 * empty.
 */
using System;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
	public class ClientEventArgs : HeavyweightEvent
	{
		/// <summary>
		/// Serialized by XmlSerializer as an element named AD.
		/// </summary>
		[XmlElement("AD")] 
		public string ActiveDirectoryUser;
		
		#region Constructors (2) 

		public ClientEventArgs()
		{
			// Defaults to ClientConnected; the LprDataChanged parameterless constructor body runs
			// after this one and replaces the type.
			Type = EventType.ClientConnected;
		}

		public ClientEventArgs( long id, EventType type, long sourceID, long causeID, DateTime time, string activeDirectoryUser) : 
			base(id, type, sourceID, causeID, time)
		{
			ActiveDirectoryUser = activeDirectoryUser;
		}

		public ClientEventArgs(long id, EventType type, long sourceID, long causeID, DateTime time) : 
			base(id, type, sourceID, causeID, time){}

		#endregion Constructors 

	}

    public class LprDataChanged : ClientEventArgs
    {
        /// <summary>
        /// These three codes are the values ToString recognizes in ChangeDefinition.
        /// </summary>
        [XmlElement("CHANGE_GENERIC_HEADERS")]
        public const Int32 ChangeGenereicHeaders = 10;
    
        [XmlElement("CHANGE_GENERIC_CONFIGURATION")]
        public const Int32 ChangeGenericConfiguration = 20;

        [XmlElement("CHANGE_MASTER_DATA")]
        public const Int32 ChangeMasterData = 30;

        /// <summary>
        /// -1 matches no code, so ToString reports Unknown until a code is assigned.
        /// </summary>
        public Int32 ChangeDefinition = -1;

        public LprDataChanged()
        {
            Type = EventType.LprDataChanged;
        }

        /// <summary>
        /// Passes ChangeGenereicHeaders (10) as the source ID and -1 as the cause, with the current
        /// local time; ChangeDefinition itself stays -1.
        /// </summary>
        public LprDataChanged(long id) : base(id, EventType.LprDataChanged, ChangeGenereicHeaders, -1, DateTime.Now)
        {
        }

        public LprDataChanged(long eventID, long sourceID, long causeID, DateTime time) :
            base(eventID, EventType.LprDataChanged, sourceID, causeID, time)
        {
        }

        public override string ToString()
        {
            string s = "Unknown";
            switch (ChangeDefinition)
            {
                case ChangeGenereicHeaders:
                    s = "Generic Headers";
                    break;
                case ChangeGenericConfiguration:
                    s = "Generic Configuration";
                    break;
                case ChangeMasterData:
                    s = "Master data";
                    break;
            }

            // With ChangeDefinition 30 this yields "LprDataChanged for Master data".
            return GetType().Name + " for " + s;
        }

        protected override string GetAppendTextForToString()
        {
            return string.Empty;
        }


    }
}
