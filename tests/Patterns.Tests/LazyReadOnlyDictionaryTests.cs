using NUnit.Framework;
using Patterns;

namespace Patterns.Tests
{
    public class LazyReadOnlyDictionaryTests
    {
        [Test]
        public void FetchesEachKeyOnceUntilInvalidated()
        {
            int calls = 0;
            var d = new LazyReadOnlyDictionary<int, string>(k => { calls++; return "v" + k; });
            Assert.AreEqual("v1", d[1]);
            Assert.AreEqual("v1", d[1]);
            Assert.AreEqual(1, calls);
            d.Invalidate();
            Assert.AreEqual("v1", d[1]);
            Assert.AreEqual(2, calls);
        }
    }
}
