using System.Web;
using NUnit.Framework;

namespace EventTypes.Tests
{
    public class EventDataTests
    {
        const string Metadata = "<Event><Username>op</Username><Password>pw</Password><Host>vihost</Host>"
            + "<Port>5000</Port><DB>vi</DB><AspectusSensorID>7</AspectusSensorID><eventID>42</eventID></Event>";

        static EventData AgentVi(string metadata) =>
            new EventData { m_evtClass = EventData.EventClass.AGENTVI, m_EventMetaData = metadata };

        [Test]
        public void BuildsTheRecordedAndLiveUrlsFromAgentViMetadata()
        {
            var evt = AgentVi(HttpUtility.UrlEncode(Metadata));
            Assert.AreEqual("AgentVI://op:pw@vihost:5000/vi,7,42", evt.GetMetadataURL());
            Assert.AreEqual("AgentVI://op:pw@vihost:5000/vi,7,-1", evt.GetLiveMetadataURL());
        }

        [Test]
        public void GivesNoUrlForOtherClassesOrBadMetadata()
        {
            var other = AgentVi(HttpUtility.UrlEncode(Metadata));
            other.m_evtClass = EventData.EventClass.NETDVMS;
            Assert.AreEqual("", other.GetMetadataURL());
            Assert.AreEqual("", AgentVi(HttpUtility.UrlEncode("<Event><Username>op</Username></Event>")).GetMetadataURL());
            Assert.AreEqual("", AgentVi("not xml").GetLiveMetadataURL());
        }
    }
}
