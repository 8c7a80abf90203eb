/*
 * Loads a serialized configuration file and checks that GetAllConfigurationsAsNumberPair returns
 * exactly four module entries and that no ConfigID appears twice among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;

using System.Reflection;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    [TestFixture()]
    public class TestVersatileApplicationConfig
    {
        [Test]
        public void TestGetAllConfigurationsAsNumberPair()
        {
            var config = new VersatileApplicationConfig();
            config.Filename =
                @"Tests\SerializedConfigurations\va.conf.xml";

            var dictionary = config.GetAllConfigurationsAsNumberPair(false);

            // The expected count of four is tied to the contents of va.conf.xml, so changing the
            // modules in that file means changing this number as well.
            Assert.AreEqual(dictionary.Count, 4,
                           "Method should return 4 modules in this test. Check method or va.conf.xml");

            List<int> temp = new List<int>();
            foreach (var videoAnalyticsConfigNumberPair in dictionary)
            {
                // Each ConfigID must be absent from the list of ids seen so far before it is
                // added, so any repeat fails the test.
                Assert.False(temp.Contains(videoAnalyticsConfigNumberPair.ConfigID),
                             "Module config id is found more than once.");
                temp.Add(videoAnalyticsConfigNumberPair.ConfigID);
            }
        }



    }
}
