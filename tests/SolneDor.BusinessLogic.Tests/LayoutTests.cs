using System;
using System.Collections.Generic;
using System.Windows;
using NUnit.Framework;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// The tiles of a video-wall layout.
    /// </summary>
    public class LayoutTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            WpfUnderMono.Resolve();
        }

        /// <summary>
        /// A layout copied in the two steps of an entity copy: a blank layout from CreateCopy, filled in by DoCopy.
        /// </summary>
        private class CopiedLayout : LayoutEntity
        {
            public LayoutEntity Copy()
            {
                var copy = CreateCopy();
                DoCopy(ref copy);
                return (LayoutEntity)copy;
            }
        }

        [Test]
        public void ACopiedLayoutKeepsItsAreasAndItsMirroredAndLabelledIcons()
        {
            var outline = new List<Point> { new Point(1, 2), new Point(30, 2), new Point(30, 40) };
            var layout = new CopiedLayout();
            layout.LayoutElements.Add(new LayoutElement { ID = 41, PolygonPoints = outline, TransparencyLevel = 60 });
            layout.LayoutElements.Add(new LayoutElement(42, 10, 20, 5, 0, 0, 90, true, false) { Mirrored = true, ShowLabelAlways = true });

            var copy = layout.Copy();
            var area = (LayoutElement)copy.LayoutElements[0];
            Assert.IsTrue(area.IsArea);
            CollectionAssert.AreEqual(outline, area.PolygonPoints);
            Assert.AreEqual(60, area.TransparencyLevel);
            var icon = (LayoutElement)copy.LayoutElements[1];
            Assert.IsTrue(icon.Mirrored);
            Assert.IsTrue(icon.ShowLabelAlways);
        }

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
