using NUnit.Framework;

namespace WebBrowserUtil.Tests
{
    public class ExternalTests
    {
        [Test]
        public void EachPageButtonRaisesItsOwnEvent()
        {
            var external = new External();
            IExternal page = external;
            page.Cancel();    // nobody listens yet: ignored

            string calls = "";
            external.Cancel_Called += () => calls += "C";
            external.HandleEvent_Called += () => calls += "H";
            external.AddCase_Called += () => calls += "A";
            page.AddCase();
            page.HandleEvent();
            page.Cancel();
            Assert.AreEqual("AHC", calls);
        }
    }
}
