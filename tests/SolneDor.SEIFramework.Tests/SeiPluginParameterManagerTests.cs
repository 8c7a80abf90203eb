using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using SolneDor.EventInterface;

namespace SolneDor.SEIFramework.Parameters.Tests
{
    public class SeiPluginParameterManagerTests
    {
        private class DoorSystemParameters : SeiPluginParameterManager<DoorSystemParameters>
        {
            [SeiPluginParameter("Host", SeiPluginParameterType.STRING, "", true)]
            public string Host { get; private set; }

            [SeiPluginParameter("Port", SeiPluginParameterType.INT, "8080")]
            public int Port { get; private set; }

            [SeiPluginParameter("Secure", SeiPluginParameterType.BOOL, "false")]
            public bool Secure { get; private set; }

            [SeiPluginParameter("Doors", SeiPluginParameterType.INT_LIST_RANGE)]
            public List<int> Doors { get; private set; }

            [SeiPluginParameter("Readers", SeiPluginParameterType.STRING_LIST)]
            public List<string> Readers { get; private set; }

            public DoorSystemParameters(List<SeiParameter> required, List<SeiParameter> optional) : base(required, optional) { }

            public override bool CheckParameters() => Port > 0 && Host.Length > 0;
        }

        private static List<SeiParameter> Host => new List<SeiParameter> { new SeiParameter("Host", "acs.local") };

        [Test]
        public void AnnotatedPropertiesArePublishedAndParsedFromTheDeviceParameters()
        {
            Assert.AreEqual(new[] { "Host" }, SeiPluginParameterManager<DoorSystemParameters>.AvailableRequiredParameters.Select(p => p.Name));
            var optional = SeiPluginParameterManager<DoorSystemParameters>.AvailableOptionalParameters;
            Assert.AreEqual(new[] { "Port", "Secure", "Doors", "Readers" }, optional.Select(p => p.Name));
            Assert.AreEqual("8080", optional[0].Value);

            var parameters = new DoorSystemParameters(Host, new List<SeiParameter>
            {
                new SeiParameter("Port", " "),
                new SeiParameter("Secure", "On"),
                new SeiParameter("Doors", "1, 6-4, x, 5"),
                new SeiParameter("Readers", "north, south,,north"),
            });

            Assert.IsTrue(parameters.AreParametersValid);
            Assert.AreEqual("acs.local", parameters.Host);
            Assert.AreEqual(8080, parameters.Port);
            Assert.IsTrue(parameters.Secure);
            Assert.That(parameters.Doors, Is.EquivalentTo(new[] { 1, 4, 5, 6 }));
            Assert.That(parameters.Readers, Is.EquivalentTo(new[] { "north", "south" }));
        }

        [Test]
        public void MissingRequiredOrUnreadableValuesAreRefused()
        {
            var missing = Assert.Throws<SeiException>(() => new DoorSystemParameters(new List<SeiParameter>(), new List<SeiParameter>()));
            Assert.AreEqual("Missing required parameter: Host", missing.Message);
            Assert.Throws<ArgumentException>(() => new DoorSystemParameters(Host, new List<SeiParameter> { new SeiParameter("Port", "80a") }));
            Assert.Throws<ArgumentException>(() => new DoorSystemParameters(Host, new List<SeiParameter> { new SeiParameter("Secure", "yes") }));
        }
    }
}
