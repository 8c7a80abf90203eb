using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

// The grouped view of the entity numbers' rows (EntityNumbersViewModel creates it) names these PresentationFramework
// types, for which the test assembly is taken (see WpfUnderMono.cs); none of them does the tested work.
namespace System.Windows.Data
{
    public class CollectionView
    {
        public virtual ObservableCollection<GroupDescription> GroupDescriptions { get; } = new ObservableCollection<GroupDescription>();
    }

    public class ListCollectionView : CollectionView
    {
        public ListCollectionView(IList list)
        {
        }
    }

    public class PropertyGroupDescription : GroupDescription
    {
        public PropertyGroupDescription(string propertyName)
        {
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture) => null;
    }
}

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The configuration pages whose views now reach their view models' members, through 060's own code, logged in
    /// through the installation manager against the core server stand-in.
    /// </summary>
    public class ConfigPagesJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site whose branch "Headquarters" holds the cameras Gate (41, number 3), Hall (42) and Yard (43), none of
        /// the last two numbered, and the entity numbers 95 that keep the camera numbers.
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddEntity(Below(new HeavyweightEntity(10, "Headquarters", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(41, "Gate", EntityType.VideoSource, -1) { Enabled = true }, 10));
            server.AddEntity(Below(new HeavyweightEntity(42, "Hall", EntityType.VideoSource, -1) { Enabled = true }, 10));
            server.AddEntity(Below(new HeavyweightEntity(43, "Yard", EntityType.VideoSource, -1) { Enabled = true }, 10));
            var numbers = new EntityNumbers { ID = 95, Name = "Numbers", Type = EntityType.EntityNumbers, Enabled = true };
            numbers.VideoSourceNumbers.Add(new EntityNumberEntry(41, 3));
            server.AddEntity(Below(numbers, 10));
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The entity numbers page's renumbering of the missing numbers (its view's button) numbers the cameras that
        /// have none after the highest number, keeps the numbers given, and the page stores them as the layer's save
        /// stores them (config layers don't load under Mono, see SystemAndShellJobTests).
        /// </summary>
        [Test]
        public void TheEntityNumbersPageNumbersTheCamerasWithoutANumberAfterTheHighestAndStoresThem()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var numbers = installation.EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(95).ReturnValue;
                var page = new EntityNumbersVideoSourcesConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, numbers) };
                page.UpdateViewModel(installation.EntityAgent, true);
                CollectionAssert.AreEquivalent(new[] { "Gate:3", "Hall:-1", "Yard:-1" }, page.EntityNumbers.Entries.Select(e => e.Name + ":" + e.Number));

                page.EntityNumbers.RenumberMissingCommand.Execute(null);

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(numbers));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(95).ReturnValue;
                var savedNumbers = saved.VideoSourceNumbers.ToDictionary(n => n.EntityID, n => n.Number);
                Assert.AreEqual(3, savedNumbers[41]);
                CollectionAssert.AreEquivalent(new[] { 4, 5 }, new[] { savedNumbers[42], savedNumbers[43] });
            }
        }

        /// <summary>
        /// The maps numbers page lists each map of the branch Headquarters once, the map 62 with its number, and no drawing.
        /// </summary>
        [Test]
        public void TheMapsNumbersPageListsEachMapOnceAndNoDrawing()
        {
            EntityTypeHierarchy.Instance.Clear(); // the map types below are this core's
            try
            {
                using (var server = NewSite())
                {
                    server.SetParentType(EntityType.Map, EntityType.sssEntityNumbersMaps);
                    server.SetParentType(EntityType.sssDrawing, EntityType.sssEntityNumbersMaps);
                    server.AddEntity(Below(new HeavyweightEntity(10, "Headquarters", EntityType.Branch, -1) { Enabled = true }, 0));
                    server.AddEntity(Below(new HeavyweightEntity(61, "Ground floor", EntityType.Map, -1) { Enabled = true }, 10));
                    server.AddEntity(Below(new HeavyweightEntity(62, "First floor", EntityType.Map, -1) { Enabled = true }, 10));
                    server.AddEntity(Below(new HeavyweightEntity(63, "Sketch", EntityType.sssDrawing, -1) { Enabled = true }, 10));
                    var stored = new EntityNumbers { ID = 95, Name = "Numbers", Type = EntityType.EntityNumbers, Enabled = true };
                    stored.MapNumbers.Add(new EntityNumberEntry(62, 7));
                    server.AddEntity(Below(stored, 10));
                    server.Start(0);
                    var installation = LogIn(server);
                    var numbers = installation.EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(95).ReturnValue;
                    var page = new EntityNumbersMapsConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, numbers) };
                    page.UpdateViewModel(installation.EntityAgent, true);

                    CollectionAssert.AreEquivalent(new[] { "Ground floor:-1", "First floor:7" }, page.EntityNumbers.Entries.Select(e => e.Name + ":" + e.Number));
                }
            }
            finally
            {
                EntityTypeHierarchy.Instance.Clear();
            }
        }
    }
}
