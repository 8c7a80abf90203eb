/*
 * Tests the rights handlers built by RightHandlerFactory. Each one holds a set of granted
 * RightType values, and Count is the number of rights granted. Init gives every test a fresh
 * all-prohibited handler, and some tests replace it with an all-granted one. Grant and Prohibit
 * are expected to act like set insert and remove, and their out overloads report whether the set
 * actually changed. Combine is expected to add the other handler's grants, SetAll to replace the
 * whole set with them, and GetOnlyUserRights to return a filtered copy.
 */
using NUnit.Framework;
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic
{
    [TestFixture]
    public class RightHandlerTests
    {
        /// <summary>
        /// Replaced in Init before every test and sometimes reassigned inside a test, so the tests
        /// never share grants.
        /// </summary>
        private IRightHandler RightHandlerUnderTest;

        [SetUp]
        public void Init()
        {
            this.RightHandlerUnderTest = RightHandlerFactory.CreateAllProhibited();
        }

        [Test]
        public void TestCreateAllProhibited()
        {
            this.RightHandlerUnderTest = RightHandlerFactory.CreateAllProhibited();

            // A count of zero means no right is granted at all.
            Assert.AreEqual(0, this.RightHandlerUnderTest.Count);

            // Checks every RightType value, so any value granted by default would fail the test.
            this.CheckForEachRight(type => !this.RightHandlerUnderTest.HasRight(type));
        }

        [Test]
        public void TestCreateAllGranted()
        {
            this.RightHandlerUnderTest = RightHandlerFactory.CreateAllGranted();

            // Only a non-zero count is checked here; the per-value loop below is what proves that
            // every right is granted.
            Assert.AreNotEqual(0, this.RightHandlerUnderTest.Count);

            this.CheckForEachRight(type => this.RightHandlerUnderTest.HasRight(type));
        }

        /// <summary>
        /// Runs the check on each value Enum.GetValues returns and fails at the first value for
        /// which it returns false.
        /// </summary>
        private void CheckForEachRight(Func<RightType, bool> check)
        {
            foreach (RightType type in Enum.GetValues(typeof(RightType)))
            {
                Assert.IsTrue(check.Invoke(type));
            }
        }

        [Test]
        public void TestCombine()
        {
            // Starts from the empty handler made in Init, so these two are the only grants before
            // combining.
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);
            this.RightHandlerUnderTest.Grant(RightType.CarParkMaster_Reserve_Use);

            IRightHandler otherRightHandler = RightHandlerFactory.CreateAllProhibited();
            otherRightHandler.Grant(RightType.ProtocolHandler_Transmission_Extensions);
            otherRightHandler.Grant(RightType.Schedule_Delete);

            this.RightHandlerUnderTest.Combine(otherRightHandler);

            // Both handlers hold two different rights, so 4 shows that Combine keeps the existing
            // grants and adds the other handler's.
            Assert.AreEqual(4, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.CarParkMaster_Reserve_Use));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.ProtocolHandler_Transmission_Extensions));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.Schedule_Delete));
        }

        [Test]
        public void TestSetAll()
        {
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);
            this.RightHandlerUnderTest.Grant(RightType.CarParkMaster_Reserve_Use);

            IRightHandler otherRightHandler = RightHandlerFactory.CreateAllProhibited();
            otherRightHandler.Grant(RightType.ProtocolHandler_Transmission_Extensions);
            otherRightHandler.Grant(RightType.Schedule_Delete);

            bool changes;
            // The handlers hold different rights, so replacing one set with the other is a change.
            this.RightHandlerUnderTest.SetAll(otherRightHandler, out changes);

            // A count of 2 with both new rights present means the two earlier grants were dropped,
            // not merged.
            Assert.AreEqual(2, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(changes);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.ProtocolHandler_Transmission_Extensions));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.Schedule_Delete));
        }

        [Test]
        public void TestGrant()
        {
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);
            this.RightHandlerUnderTest.Grant(RightType.CarParkMaster_Reserve_Use);

            Assert.AreEqual(2, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.CarParkMaster_Reserve_Use));
        }

        [Test]
        public void TestGrantWithChange()
        {
            bool hasChanges;
            // The second call overwrites hasChanges, so only its result is checked below.
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin, out hasChanges);
            this.RightHandlerUnderTest.Grant(RightType.CarParkMaster_Reserve_Use, out hasChanges);

            Assert.AreEqual(2, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(hasChanges);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.CarParkMaster_Reserve_Use));

            // The right is already granted, so the count stays at 2 and the call reports no
            // change.
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin, out hasChanges);

            Assert.AreEqual(2, this.RightHandlerUnderTest.Count);
            Assert.IsFalse(hasChanges);

            // grant twice
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin, out hasChanges);

            Assert.AreEqual(2, this.RightHandlerUnderTest.Count);
            Assert.IsFalse(hasChanges);

            // A right not yet held raises the count from 2 to 3 and reports a change.
            this.RightHandlerUnderTest.Grant(RightType.ColorSettings_Read, out hasChanges);

            Assert.AreEqual(3, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(hasChanges);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.ColorSettings_Read));
        }

        [Test]
        public void TestProhibit()
        {
            this.RightHandlerUnderTest = RightHandlerFactory.CreateAllGranted();
            this.RightHandlerUnderTest.Prohibit(RightType.AppearanceSettings_AccessLogin);
            this.RightHandlerUnderTest.Prohibit(RightType.CarParkMaster_Reserve_Use);

            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.CarParkMaster_Reserve_Use));
        }

        [Test]
        public void TestProhibitWithChange()
        {
            this.RightHandlerUnderTest = RightHandlerFactory.CreateAllGranted();
            bool hasChanges;
            // Starts from the all-granted handler, so each right prohibited here was granted until
            // now.
            this.RightHandlerUnderTest.Prohibit(RightType.AppearanceSettings_AccessLogin, out hasChanges);
            this.RightHandlerUnderTest.Prohibit(RightType.CarParkMaster_Reserve_Use, out hasChanges);

            Assert.IsTrue(hasChanges);
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.CarParkMaster_Reserve_Use));

            // The right is already prohibited, so the call reports no change.
            this.RightHandlerUnderTest.Prohibit(RightType.AppearanceSettings_AccessLogin, out hasChanges);

            Assert.IsFalse(hasChanges);

            // prohibit twice
            this.RightHandlerUnderTest.Prohibit(RightType.AppearanceSettings_AccessLogin, out hasChanges);

            Assert.IsFalse(hasChanges);

            // ColorSettings_Read is still granted from CreateAllGranted, so prohibiting it is a
            // change.
            this.RightHandlerUnderTest.Prohibit(RightType.ColorSettings_Read, out hasChanges);

            Assert.IsTrue(hasChanges);
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.ColorSettings_Read));
        }

        [Test]
        public void TestHasRight()
        {
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));

            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);

            Assert.AreEqual(1, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));

            // Granting a held right again leaves the count at 1, which shows duplicates are not
            // counted twice.
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);

            Assert.AreEqual(1, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));

            // Prohibit removes the only grant, so the count drops to 0.
            this.RightHandlerUnderTest.Prohibit(RightType.AppearanceSettings_AccessLogin);

            Assert.AreEqual(0, this.RightHandlerUnderTest.Count);
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));

            // A prohibited right can be granted again, which raises the count back to 1.
            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);

            Assert.AreEqual(1, this.RightHandlerUnderTest.Count);
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));

            this.RightHandlerUnderTest.Prohibit(RightType.AppearanceSettings_AccessLogin);

            Assert.AreEqual(0, this.RightHandlerUnderTest.Count);
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
        }

        [Test]
        public void TestGetOnlyUserRights()
        {
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsFalse(this.RightHandlerUnderTest.HasRight(RightType.Schedule_Rename));

            this.RightHandlerUnderTest.Grant(RightType.AppearanceSettings_AccessLogin);
            this.RightHandlerUnderTest.Grant(RightType.Schedule_Rename);

            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsTrue(this.RightHandlerUnderTest.HasRight(RightType.Schedule_Rename));

            // Both rights are granted before the call, but only AccessLogin is expected to stay,
            // so the filter depends on which right it is, not on whether the right is granted.
            IRightHandler onlyUserRights = this.RightHandlerUnderTest.GetOnlyUserRights();

            Assert.IsTrue(onlyUserRights.HasRight(RightType.AppearanceSettings_AccessLogin));
            Assert.IsFalse(onlyUserRights.HasRight(RightType.Schedule_Rename));
        }
    }
}
