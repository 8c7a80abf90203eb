using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.OfflineMode;

namespace SolneDor.DataAccess.Tests
{
    /// <summary>
    /// The offline viewer's core service: its entities stored in the CSV file of VmsEntityMap.
    /// </summary>
    public class OfflineStoreTests
    {
        private string _file;

        [SetUp]
        public void Name() => _file = Path.GetTempFileName();

        [TearDown]
        public void Delete() => File.Delete(_file);

        [Test]
        public void EntitiesAreWrittenAndReadBack()
        {
            File.Delete(_file);
            using (var store = new OfflineCoreServiceProxy(new FileSystem(), _file))
            {
                store.SetEntity(new VMSEntity(1, EntityType.Installation) { Name = "Offline", Configuration = new byte[0] }, VmsTimeout.Default);
                store.SetEntity(new VMSEntity(5, EntityType.VideoSource) { Name = "Cam, \"A\"", Configuration = new byte[] { 9, 8 }, LogicalParent = 1, PhysicalParent = -1 }, VmsTimeout.Default);
            }

            using (var store = new OfflineCoreServiceProxy(new FileSystem(), _file))
            {
                var tree = store.GetEntitiesAsTree(1, new List<int>(), true, (int)TreeType.LOGICAL, VmsTimeout.Default).ReturnValue;
                var camera = tree.Children.Single();
                Assert.AreEqual("Cam, \"A\"", camera.Name);
                Assert.AreEqual((long)EntityType.VideoSource, camera.Type);
                CollectionAssert.AreEqual(new byte[] { 9, 8 }, camera.Configuration);
                Assert.IsEmpty(store.GetEntitiesAsTree(1, new List<int>(), true, (int)TreeType.PHYSICAL, VmsTimeout.Default).ReturnValue.Children);

                Assert.AreEqual(Error.OK, store.DeleteEntity(5, VmsTimeout.Default));
                Assert.AreEqual(new Error(ErrorCode.ObjectNotFound), store.DeleteEntity(5, VmsTimeout.Default));
            }
        }

        [Test]
        public void CallsThatNeedTheServerAreRefusedOffline()
        {
            using (var store = new OfflineCoreServiceProxy(new FileSystem(), _file))
            {
                Assert.AreEqual(new Error(ErrorCode.NotSupportedInOfflineMode), store.GetLicense(VmsTimeout.Default).Result);
                Assert.AreEqual(new Error(ErrorCode.NotSupportedInOfflineMode), store.IsAuthorized("user", "hash", null, VmsTimeout.Default).Result);
            }
        }
    }
}
