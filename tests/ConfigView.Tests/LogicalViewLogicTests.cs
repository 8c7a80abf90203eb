using System.Collections.Generic;
using System.IO;
using ConfigView;
using Database;
using NUnit.Framework;
using Telerik.WinControls.UI;

namespace ConfigView.Tests
{
    /// <summary>Rules of the logical view over the access-control database (AccessControl.sql).</summary>
    [TestFixture]
    public class LogicalViewLogicTests
    {
        private DBConnectionManager manager;
        private LogicalViewLogic logic;

        [SetUp]
        public void FreshDatabase()
        {
            string folder = Path.Combine(Path.GetTempPath(), "logicalview-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "AccessControl.sql"), Path.Combine(folder, "AccessControl.sql"));
            manager = new DBConnectionManager(30) { databaseType = DatabaseType.MSAccess };
            manager.Init(folder, "AccessControl");
            logic = new LogicalViewLogic(manager.DBGetNewConnection(), new SplitPanel(),
                new Dictionary<string, Dictionary<string, string>>(), new Dictionary<string, string>());
        }

        private List<int> Ids()
        {
            DB db = manager.DBGetNewConnection();
            db.Init();
            db.Connect();
            DBDataReader reader = db.CreateCommand("select id from LogicalView order by id").ExecuteReader();
            var ids = new List<int>();
            while (reader.Read()) ids.Add(reader.GetInt32(0));
            reader.Close();
            return ids;
        }

        [Test]
        public void DeletingANodeDeletesItsWholeSubtree()
        {
            Assert.That(logic.Delete(2), Is.True);
            Assert.That(Ids(), Is.EqualTo(new[] { 1, 6, 7 }), "Building A with its door, camera and fire exit gone");
        }

        [Test]
        public void CamerasAreLeaves()
        {
            Assert.That(logic.CanCreateNode(4, (short)LogicalViewLogic.EntityType.Camera), Is.False);
            Assert.That(logic.CanCreateNode(3, (short)LogicalViewLogic.EntityType.Reader), Is.True);
        }
    }
}
