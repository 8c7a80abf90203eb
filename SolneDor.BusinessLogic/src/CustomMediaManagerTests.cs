/*
 * Tests CustomMediaManager.Update against mocked entity agent, media cache and process cache lock,
 * so the outcome depends only on how the mocks are set up. Init rebuilds the mocks, the manager
 * and three blob/entry pairs before every test, so no state carries over between tests. The
 * manager gets the mocks by property assignment. Blob requests go to GetBlobs, or to
 * GetBlobsWithDelay when a test needs Update to run long enough for the lock to need renewing.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using Moq;
using SolneDor.DataAccess;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Threading;

namespace SolneDor.BusinessLogic
{
    [TestFixture]
    public class CustomMediaManagerTests
    {
        /// <summary>
        /// Each of these is replaced in Init before every test; the manager only ever sees the
        /// Object instances of the mocks.
        /// </summary>
        CustomMediaManager ManagerUnderTest;
        Mock<IEntityAgent> EntityAgentMock;
        Mock<IMediaCache> CacheMock;
        Mock<IProcessCacheLock> LockMock;

        Blob BlobA;
        Blob BlobB;
        Blob BlobC;

        CustomMediaEntry EntryA;
        CustomMediaEntry EntryB;
        CustomMediaEntry EntryC;

        [SetUp]
        public void Init()
        {
            EntityAgentMock = new Mock<IEntityAgent>();
            CacheMock = new Mock<IMediaCache>();
            LockMock = new Mock<IProcessCacheLock>();

            ManagerUnderTest = new CustomMediaManager();
            ManagerUnderTest.EntityAgent = EntityAgentMock.Object;
            ManagerUnderTest.Cache = CacheMock.Object;
            ManagerUnderTest.CacheLock = LockMock.Object;

            BlobA = new Blob();
            BlobA.ID = 12345;
            BlobA.Data = new List<byte[]>() { new byte[] { 10, 10, 10, 10 } };
            // Each entry's BlobID is copied from its blob, so the GetBlobs helpers can resolve all
            // three IDs.
            EntryA = new CustomMediaEntry();
            EntryA.BlobID = BlobA.ID;
            EntryA.Name = "EntryA";
            EntryA.ChangeTimeStamp = 0;

            BlobB = new Blob();
            BlobB.ID = 123456;
            BlobB.Data = new List<byte[]>() { new byte[] { 11, 11, 11, 11 } };
            EntryB = new CustomMediaEntry();
            EntryB.BlobID = BlobB.ID;
            EntryB.Name = "EntryB";
            EntryB.ChangeTimeStamp = 0;

            BlobC = new Blob();
            BlobC.ID = 1234567;
            BlobC.Data = new List<byte[]>() { new byte[] { 12, 12, 12, 12 } };
            EntryC = new CustomMediaEntry();
            EntryC.BlobID = BlobC.ID;
            EntryC.Name = "EntryC";
            EntryC.ChangeTimeStamp = 0;
        }

        [Test]
        public void UpdateReturnsErrorIfCacheIsLocked()
        {
            List<long> blobIDs = new List<long>() { BlobA.ID, BlobB.ID, BlobC.ID };
            List<Blob> blobs = new List<Blob>() { BlobA, BlobB, BlobC };
            List<CustomMediaEntry> entriesToUpdate = new List<CustomMediaEntry>() { EntryA, EntryB, EntryC };

            // Any list of IDs is routed to the helper, so Update gets real Blob objects back in
            // the order it asked for them.
            EntityAgentMock
                .Setup(e => e.GetBlobs(It.IsAny<List<long>>(), It.IsAny<VmsTimeout>()))
                .Returns((List<long> ids, VmsTimeout t) => GetBlobs(blobs, ids, t));

            // The cache never reports an existing item and every Set succeeds, so the cache cannot
            // be what makes Update fail.
            CacheMock.Setup(c => c.Exists(It.IsAny<long>())).Returns(false);
            CacheMock.Setup(c => c.Set(It.IsAny<long>(), It.IsAny<byte[]>(), It.IsAny<string>())).Returns(Error.OK);

            // Lock would succeed here, so the expected MediaCacheLocked result has to come from
            // the other-process check.
            LockMock.Setup(l => l.IsLockedByOtherProcess()).Returns(true);
            LockMock.Setup(l => l.Lock()).Returns(Error.OK);

            Error result = ManagerUnderTest.Update(entriesToUpdate);

            Assert.AreEqual(ErrorCode.MediaCacheLocked, result.Code);
        }

        [Test]
        public void UpdateRenewsCacheLock()
        {
            List<long> blobIDs = new List<long>() { BlobA.ID, BlobB.ID, BlobC.ID };
            List<Blob> blobs = new List<Blob>() { BlobA, BlobB, BlobC };
            List<CustomMediaEntry> entriesToUpdate = new List<CustomMediaEntry>() { EntryA, EntryB, EntryC };


            // With a 1 s sleep inside GetBlobs and a 100 ms renew interval, about ten renew
            // intervals pass during a single blob fetch.
            TimeSpan delay = TimeSpan.FromSeconds(1);
            EntityAgentMock
               .Setup(e => e.GetBlobs(It.IsAny<List<long>>(), It.IsAny<VmsTimeout>()))
               .Returns((List<long> ids, VmsTimeout t) => GetBlobsWithDelay(delay, blobs, ids, t));

            CacheMock.Setup(c => c.Exists(It.IsAny<long>())).Returns(false);
            CacheMock.Setup(c => c.Set(It.IsAny<long>(), It.IsAny<byte[]>(), It.IsAny<string>())).Returns(Error.OK);

            LockMock.Setup(l => l.IsLockedByOtherProcess()).Returns(false);
            LockMock.Setup(l => l.Lock()).Returns(Error.OK);

            ManagerUnderTest.RenewCacheInterval = TimeSpan.FromMilliseconds(100);
            ManagerUnderTest.Update(entriesToUpdate);

            // The lock is expected to be taken and released exactly once around the whole update,
            // with one or more renewals in between.
            LockMock.Verify(l => l.Lock(), Times.Once());
            LockMock.Verify(l => l.Renew(), Times.AtLeastOnce());
            LockMock.Verify(l => l.Unlock(), Times.Once());
        }

        /// <summary>
        /// Returns the matching blobs in the order of the requested IDs; the first ID with no match
        /// aborts with Error.Unknown, an empty ID list yields an empty successful result, and the
        /// timeout is ignored.
        /// </summary>
        private MethodResult<List<Blob>> GetBlobs(List<Blob> allBlobs, List<long> blobIDs, VmsTimeout timeout)
        {
            List<Blob> result = new List<Blob>();

            foreach (long blobID in blobIDs)
            {
                Blob b = allBlobs.Find(blob => blob.ID == blobID);
                if (b == null) return new MethodResult<List<Blob>>(Error.Unknown);

                result.Add(b);
            }

            return new MethodResult<List<Blob>>(result);
        }

        private MethodResult<List<Blob>> GetBlobsWithDelay(TimeSpan delay, List<Blob> allBlobs, List<long> blobIDs, VmsTimeout timeout)
        {
            // Blocks the calling thread for the full delay before the lookup, which stretches
            // Update's run over several RenewCacheInterval periods.
            Thread.Sleep(delay);

            List<Blob> result = new List<Blob>();

            foreach (long blobID in blobIDs)
            {
                Blob b = allBlobs.Find(blob => blob.ID == blobID);
                if (b == null) return new MethodResult<List<Blob>>(Error.Unknown);

                result.Add(b);
            }

            return new MethodResult<List<Blob>>(result);
        }
    }
}
