/*
 * Empty serializable base and welcome types for event messages.
 */
using System;

namespace OcularisNet.Messages.Events
{
	[Serializable]
    public class EventsMessage
    {
        
    }

	[Serializable]
    public class Welcome : EventsMessage
	{
		
	}
}
