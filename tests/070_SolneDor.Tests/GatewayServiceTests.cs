using System;
using System.Collections.Generic;
using System.IO;
using Moq;
using NUnit.Framework;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The gateway service's parts that are built: the web client's start page and the REST endpoint's query
    /// string lists.
    /// </summary>
    [TestFixture]
    public class GatewayServiceTests
    {
        private static string ReadPage(string host)
        {
            var logic = new Mock<IGatewayServiceLogic>();
            logic.SetupGet(l => l.InstallationID).Returns(Guid.Empty);
            using (var stream = new URLHandling(logic.Object).Request_Client_URL(host))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Test]
        public void ClientUrlPageForwardsTheBrowserToTheHostsWebClient()
        {
            var page = ReadPage("https://gateway.example:8443");

            StringAssert.StartsWith("<!DOCTYPE HTML>", page);
            StringAssert.Contains("window.location.href = 'https://gateway.example:8443/clientstart.html'", page);
        }

        [Test]
        public void ClientUrlPageKeepsAHostileHostInsideTheScriptString()
        {
            var page = ReadPage("x'</script><script>alert(1)//");

            StringAssert.Contains(@"window.location.href = 'x\'\x3C/script>\x3Cscript>alert(1)///clientstart.html'", page);
            StringAssert.DoesNotContain("</script><script>", page);
            StringAssert.Contains("window.location.href = '/clientstart.html'", ReadPage(null));
        }

        [Test]
        public void QueryStringListsDropPartsThatAreNoNumbers()
        {
            var converter = new CustomQueryStringConverter();

            Assert.IsTrue(converter.CanConvert(typeof(List<long>)));
            CollectionAssert.AreEqual(new List<long> { 1, 3 }, (List<long>)converter.ConvertStringToValue("1,x,3", typeof(List<long>)));
            CollectionAssert.IsEmpty((List<int>)converter.ConvertStringToValue(" ", typeof(List<int>)));
            Assert.AreEqual("4,5", converter.ConvertValueToString(new List<int> { 4, 5 }, typeof(List<int>)));
        }
    }
}
