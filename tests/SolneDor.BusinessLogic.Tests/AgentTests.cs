using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// The agents, managers, parsers and helpers of 059 on the input that a client meets.
    /// </summary>
    public class AgentTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            ProductInfo.SetCurrentProduct(Product.Axis);
            WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
            // The type tree of these sites lacks the camera types that the job tests' site has; the next login reads its own.
            EntityTypeHierarchy.Instance.Clear();
        }

        /// <summary>An installation with the user "operator" (password "secret").</summary>
        private static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(JobTests.Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(JobTests.Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(JobTests.Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(JobTests.Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The counting window's daily query puts counts shortly before and after midnight into their own local days, on a
        /// winter and on a summer day alike (the tests run in Central European time), whatever the season of today.
        /// </summary>
        [Test]
        public void ADailyCountingQuerySplitsCountsAtLocalMidnightInWinterAndInSummer()
        {
            using (var server = Site())
            {
                var agent = JobTests.LogIn(server).RecognitionAgent;
                foreach (var day in new[] { new DateTime(2024, 1, 10), new DateTime(2024, 7, 10) })
                {
                    Assert.AreEqual(Error.OK, agent.DeleteCountingData(-1));
                    foreach (var count in new[] { (Delta: 3, Time: day.AddHours(23.5)), (Delta: 4, Time: day.AddHours(24.5)) })
                    {
                        var time = TimeConversion.DateTimeToLong(count.Time);
                        Assert.AreEqual(Error.OK, agent.AddCountEventData(new CountingEventData { RuleId = 7, ChannelId = 41, Delta = count.Delta, StartTime = time, EndTime = time + 60000 }));
                    }
                    var days = agent.GetCountingQueryData(CountingSqlParser.BuildSqlCommand(new[] { 41L }, new[] { 7L }, new[] { day.AddHours(12) }, new[] { day.AddHours(36) }, new List<int> { 1 }, new string[0]));
                    Assert.AreEqual(Error.OK, days.Result);
                    CollectionAssert.AreEquivalent(new long[] { 3, 4 }, days.ReturnValue.Select(row => row.Delta), day.ToShortDateString());
                }
            }
        }

        /// <summary>
        /// A message whose last block was garbled on the way decrypts to nothing, which the SRPC protocols take for a failed
        /// decryption, rather than to the plain text of the blocks before it.
        /// </summary>
        [Test]
        public void AGarbledMessageDecryptsToNothing()
        {
            var provider = CryptoTransformationProviderFactory.Create(CryptoTransformationProviderFactory.MethodAES, Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
            var message = provider.Encrypt(Enumerable.Range(0, 20).Select(i => (byte)i).ToArray());
            // The last byte of the first block turns the padding byte at the end of the second into one beyond the block.
            message[15] ^= 0xFF;
            Assert.IsNull(provider.Decrypt(message));
        }

        [Test]
        public void TheRecordingStatisticOfAnInstallationNoLongerConnectedIsRefusedForWantOfAProxy()
        {
            var agent = new DeviceManagementAgentImpl(Guid.NewGuid(), 60);
            Assert.AreEqual(ErrorCode.DM_AGENT_NO_PROXY, agent.GetCameraRecordingStatistic(60000, VmsTimeout.FromSeconds(1)).Result.Code);
        }

        /// <summary>
        /// An offline view disposed a second time stays disposed without an error.
        /// </summary>
        [Test]
        public void AnOfflineAgentDisposedTwiceIsDisposedQuietly()
        {
            var agent = new OfflineAgent(new Mock<ViewerCore.ISequence>().Object);
            agent.Dispose();
            Assert.DoesNotThrow(agent.Dispose);
        }

        [Test]
        public void ARecorderWithoutItsExportEndpointAnswersWithAnError()
        {
            using (var server = Site())
            {
                // A recorder of a server before 7.4 whose data pool has no SRPC endpoint yet.
                server.AddEntity(JobTests.Below(new HeavyweightEntity(60, "Recorder", EntityType.DataPool, -1) { Enabled = true }, 0));
                var installationID = JobTests.LogIn(server).InstallationID;
                using (var agent = new ImportExportAgent(installationID, 60))
                {
                    // The automatic export errors view gets an error to show.
                    Assert.AreNotEqual(Error.OK, agent.GetAutomaticExportErrors(VmsTimeout.FromSeconds(2)).Result);
                }
            }
        }
    }
}
