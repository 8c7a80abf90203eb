using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The video server's digital input and output pages bring the device's inputs and outputs in line with its
    /// definition when they load, as the camera layer opens them, against the core server stand-in.
    /// </summary>
    public class VideoServerInputsAndOutputsJobTests : CoreStandInJobTests
    {
        /// <summary>A site with the video server 50 holding the given children.</summary>
        private static CoreServer SiteWithServer(params HeavyweightEntity[] children)
        {
            var server = NewSite();
            server.AddEntity(Below(new VideoServerEntity { ID = 50, Name = "Encoder", Type = EntityType.VideoServer, Enabled = true }, -1, (long)EntityID.PhysicalRoot));
            foreach (var child in children)
            {
                server.AddEntity(Below(child, 50, 50));
            }
            server.Start(0);
            return server;
        }

        /// <summary>The server loaded as the camera layer loads it (edited and original copy) with its definition.</summary>
        private static MultiVideoServerConfigurationImpl Loaded(IInstallationFacade installation, DeviceDefinition definition)
        {
            var configuration = new MultiVideoServerConfigurationImpl();
            configuration.VideoServers.Add((VideoServerEntity)installation.EntityAgent.GetHeavyweightEntitiesAsTree(50, null, 2).ReturnValue);
            configuration.OriginalVideoServers.Add((VideoServerEntity)installation.EntityAgent.GetHeavyweightEntitiesAsTree(50, null, 2).ReturnValue);
            configuration.DeviceDefinitions.Add(definition);
            // The pages' rows, which are not this job, name WPF types that Mono lacks (the main window, the dependency
            // properties' defaults): they are given none.
            configuration.MultiDigitalInputItemsProperty = new List<MultiConfigEx<MultiDigitalInputItem>>();
            configuration.MultiDigitalOutputItemsProperty = new List<MultiConfigEx<MultiDigitalOutputItem>>();
            return configuration;
        }

        private string[] StoredChildren(CoreServer server)
        {
            LogOut();
            return LogIn(server).EntityAgent.GetHeavyweightEntitiesAsTree(50, null, 2).ReturnValue.Children
                .Select(c => c is DigitalInputHigh ih ? "in high " + ih.InputNumber : c is DigitalInputLow il ? "in low " + il.InputNumber
                    : c is DigitalOutputHigh oh ? "out high " + oh.OutputNumber : "out low " + ((DigitalOutputLow)c).OutputNumber)
                .OrderBy(s => s).ToArray();
        }

        /// <summary>A two-input device with a third high input but only the first low one gets its second low input and
        /// loses the third high one.</summary>
        [Test]
        public void TheInputsPageCreatesTheMissingLowInputAndDeletesTheSurplusHighOne()
        {
            using (var server = SiteWithServer(new DigitalInputHigh(51, "High 1") { InputNumber = 1 }, new DigitalInputHigh(52, "High 2") { InputNumber = 2 },
                new DigitalInputHigh(53, "High 3") { InputNumber = 3 }, new DigitalInputLow(54, "Low 1") { InputNumber = 1 }))
            {
                var installation = LogIn(server);
                var configuration = Loaded(installation, new DeviceDefinition { NoOfInputs = 2 });
                var page = new VSrvDigitalInputConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, configuration.VideoServers[0]), VideoServer = configuration };
                page.UpdateViewModel(installation.EntityAgent, true);

                CollectionAssert.AreEqual(new[] { "in high 1", "in high 2", "in low 1", "in low 2" }, StoredChildren(server));
            }
        }

        /// <summary>The same for a two-output device with a third high output but only the first low one.</summary>
        [Test]
        public void TheOutputsPageCreatesTheMissingLowOutputAndDeletesTheSurplusHighOne()
        {
            using (var server = SiteWithServer(new DigitalOutputHigh(51, "High 1") { OutputNumber = 1 }, new DigitalOutputHigh(52, "High 2") { OutputNumber = 2 },
                new DigitalOutputHigh(53, "High 3") { OutputNumber = 3 }, new DigitalOutputLow(54, "Low 1") { OutputNumber = 1 }))
            {
                var installation = LogIn(server);
                var configuration = Loaded(installation, new DeviceDefinition { NoOfOutputs = 2 });
                var page = new VSrvDigitalOutputConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, configuration.VideoServers[0]), VideoServer = configuration };
                page.UpdateViewModel(installation.EntityAgent, true);

                CollectionAssert.AreEqual(new[] { "out high 1", "out high 2", "out low 1", "out low 2" }, StoredChildren(server));
            }
        }
    }
}
