using System;
using System.Collections.Generic;
using NUnit.Framework;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// The tiles of a video-wall layout.
    /// </summary>
    public class LayoutTests
    {
        [Test]
        public void TilesThatCompareEqualAreOneTileInAHashedCollection()
        {
            var installation = Guid.NewGuid();
            // A tile read from a V5 layout with a digital preset, and the same tile placed anew,
            // without a preset and not V5.
            var read = new GridElement { InstallationID = installation, ID = 10, ColumIndex = 1, RowIndex = 2, DigitalPresetID = 4 };
            var placed = new GridElement(installation, 10, 1, 2);
            Assert.AreEqual(read, placed);

            var tiles = new HashSet<GridElement> { read };
            Assert.IsTrue(tiles.Contains(placed));
            Assert.IsFalse(tiles.Add(placed));
        }
    }
}
