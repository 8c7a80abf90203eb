using System;
using NUnit.Framework;

namespace SolneDor.AdvancedMapBase.Tests
{
    public class AdvancedMapBaseTests
    {
        class MapFactory : IAdvancedMapFactory
        {
            public IAdvancedMap Create() => null;
        }

        [Test]
        public void LocatorHandsOutTheFactorySetThroughAnyInstance()
        {
            new AdvancedMapFactoryLocator().SetAdvancedMapFactory(null);
            Assert.Throws<NotSupportedException>(() => new AdvancedMapFactoryLocator().GetAdvancedMapFactory());

            var factory = new MapFactory();
            new AdvancedMapFactoryLocator().SetAdvancedMapFactory(factory);
            Assert.AreSame(factory, new AdvancedMapFactoryLocator().GetAdvancedMapFactory());
        }

        [Test]
        public void WebMercatorConvertsAndWrapsXIntoOneWorld()
        {
            var mercator = new WebMercator();
            Assert.AreEqual(180, mercator.XToLongitude(20037508.342789244), 1e-9);
            Assert.AreEqual(0, mercator.YToLatitude(0), 1e-9);
            Assert.AreEqual(85.0511, mercator.YToLatitude(20037508.342789244), 1e-4);
            Assert.AreEqual(-15075016.68557849, mercator.NormalizeX(25000000), 1e-6);
            Assert.AreEqual(15075016.68557849, mercator.NormalizeX(-25000000), 1e-6);
            Assert.AreEqual(1000, mercator.NormalizeX(1000));
        }
    }
}
