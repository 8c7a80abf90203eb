using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ConfigView;
using NUnit.Framework;
using Telerik.WinControls.UI;
using VideoOS.Platform.Client;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>The client's jobs, each through the running program with the server stand-in.</summary>
    [TestFixture, Apartment(ApartmentState.STA), NonParallelizable]
    public class JobTests
    {
        const string Entrance = "7f6c1d10-0000-4000-8000-000000000001";
        static StartTests start = new StartTests();

        [OneTimeSetUp]
        public void Setup() { start.StartServer(); }

        [OneTimeTearDown]
        public void TearDown() { start.StopServer(); }

        internal static IEnumerable<Func<bool>> Started()
        {
            yield return () => ProgramRun.MainForm != null && ProgramRun.MainForm.Visible && ProgramRun.MainForm.camerasNVR.Count == 2;
        }

        /// <summary>Opens a monitoring (radMenuItem1) or alarm (radMenuItem2) tab and waits for its grid rows.</summary>
        internal static IEnumerable<Func<bool>> Open(string menuItem, DocumentTask.DocumentType type, int rows)
        {
            ProgramRun.Field<RadMenuItem>(ProgramRun.MainForm, menuItem).PerformClick();
            yield return () => Grid(type) != null && Grid(type).Rows.Count == rows;
        }

        internal static DocumentTask Document(DocumentTask.DocumentType type)
        {
            return ProgramRun.Find<DocumentTask>(ProgramRun.MainForm).FirstOrDefault(d => d.documentType == type);
        }

        internal static RadGridView Grid(DocumentTask.DocumentType type)
        {
            DocumentTask document = Document(type);
            return document == null ? null : ProgramRun.Find<RadGridView>(document).First();
        }

        internal static void Click(Control control)
        {
            ProgramRun.Call(control, "OnClick", EventArgs.Empty);
        }

        internal static T Named<T>(Control parent, string name) where T : Control
        {
            return ProgramRun.Find<T>(parent).First(c => c.Name == name);
        }

        internal static List<object[]> Query(string sql)
        {
            var rows = new List<object[]>();
            using (DbConnection connection = new Microsoft.Jet.OLEDB.JetFactory().CreateConnection())
            {
                connection.ConnectionString = "Data Source=AccessControl/AccessControl.mdb";
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                using (DbDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        [Test]
        public void EventAndAlarmGridsFillFromTheAccessControlData()
        {
            ProgramRun.Run(StartTests.Login, GetType(), "Grids");
        }

        static IEnumerable<Func<bool>> Grids(ProgramRun run)
        {
            foreach (var step in Started()) yield return step;
            foreach (var step in Open("radMenuItem1", DocumentTask.DocumentType.Monitoring, 3)) yield return step;
            foreach (var step in Open("radMenuItem2", DocumentTask.DocumentType.AlarmMonitoring, 2)) yield return step;
            RadGridView events = Grid(DocumentTask.DocumentType.Monitoring);
            var shown = events.ViewRows().Select(r => (GridViewRowInfo)r.Tag).ToList();
            Assert.That(shown.Select(r => r.Cells["FirstName"].Value), Is.EqualTo(new[] { "Anna", "Tom", "Tom" }), "events, oldest first");
            Assert.That(shown.Select(r => r.Cells["Reader"].Value), Is.EqualTo(new[] { "Main door", "Parking gate", "Main door" }));
            RadGridView alarms = Grid(DocumentTask.DocumentType.AlarmMonitoring);
            Assert.That(alarms.Rows.Select(r => r.Cells["Alarm"].Value), Is.EquivalentTo(new[] { "Door forced", "Fire exit open" }));
            Assert.That(alarms.Rows.Select(r => r.Cells["Input"].Value), Is.EquivalentTo(new[] { "Main door contact", "Fire exit" }));
        }

        [Test]
        public void TheAlarmGridShowsWithAUsableHeight()
        {
            ProgramRun.Run(StartTests.Login, GetType(), "AlarmGridHeight");
        }

        static IEnumerable<Func<bool>> AlarmGridHeight(ProgramRun run)
        {
            foreach (var step in Started()) yield return step;
            foreach (var step in Open("radMenuItem2", DocumentTask.DocumentType.AlarmMonitoring, 2)) yield return step;
            Assert.That(Grid(DocumentTask.DocumentType.AlarmMonitoring).Height, Is.GreaterThanOrEqualTo(100));
        }

        [Test]
        public void AnAcknowledgedAlarmAndAnOpenedRelayReachTheServerAndTheDatabase()
        {
            ProgramRun.Run(StartTests.Login, GetType(), "AckAndRelay");
            Assert.That(StartTests.Server.Received, Has.Some.StartsWith("<AckAlarm Input=\"Main door contact\""));
            Assert.That(Query("select Acknowledged from ActiveAlarm where InputID = 1").Single()[0], Is.EqualTo(1));
            Assert.That(Query("select Acknowledged from ActiveAlarm where InputID = 3").Single()[0], Is.EqualTo(0));
            Assert.That(Query("select objectID from VideoCommands where commandType = 3").Single()[0], Is.EqualTo("1"), "AckAlarm command row");
            Assert.That(StartTests.Server.Received, Has.Some.StartsWith("<RelayCommand CameraUniqueID=\"" + Entrance + "\" ReaderID=\"1\""));
            Assert.That(StartTests.Server.IO(1)[16], Is.EqualTo('1'), "relay of output 1 open");
            Assert.That(Query("select objectID from VideoCommands where commandType = 0").Single()[0], Is.EqualTo(Entrance), "RelayCommand row");
        }

        static IEnumerable<Func<bool>> AckAndRelay(ProgramRun run)
        {
            foreach (var step in Started()) yield return step;
            foreach (var step in Open("radMenuItem2", DocumentTask.DocumentType.AlarmMonitoring, 2)) yield return step;
            RadGridView alarms = Grid(DocumentTask.DocumentType.AlarmMonitoring);
            GridViewRowInfo door = alarms.Rows.First(r => Convert.ToInt32(r.Cells["InputID"].Value) == 1);
            door.IsCurrent = true;
            door.IsSelected = true;
            ProgramRun.Call(Named<PictureBox>(Document(DocumentTask.DocumentType.AlarmMonitoring), "btnAckAlarm"), "OnMouseClick",
                new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            // The server acknowledges it in the database and tells the client, which reloads the grid.
            yield return () => Grid(DocumentTask.DocumentType.AlarmMonitoring).Rows.Any(r => Convert.ToInt32(r.Cells["InputID"].Value) == 1
                                                                                             && Convert.ToInt32(r.Cells["Acknowledged"].Value) == 1);
            foreach (var step in ShowEntrance()) yield return step;
            DocumentTask monitoring = Document(DocumentTask.DocumentType.Monitoring);
            Click(ProgramRun.Field<PictureBox>(monitoring.dashboard1, "pictOpenRelay"));
            ToolStripItem unlock = OpenMenus().SelectMany(m => AllItems(m.Items)).First(i => (i.Tag as string) == Entrance + "^6#1");
            unlock.PerformClick();
            yield return () => ProgramRun.MainForm.panelStatus1 != null && MainForm.myIOXml.ReadersInfo[1].DoorState == DoorState.DoorRelayOn;
        }

        /// <summary>The context menus on screen (Mono keeps every tool strip in ToolStripManager).</summary>
        static IEnumerable<ContextMenuStrip> OpenMenus()
        {
            var strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return strips.Select(w => w.Target).OfType<ContextMenuStrip>().Where(m => m.Visible).ToList();
        }

        static IEnumerable<ToolStripItem> AllItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                var menu = item as ToolStripMenuItem;
                if (menu != null) foreach (ToolStripItem sub in AllItems(menu.DropDownItems)) yield return sub;
            }
        }

        /// <summary>Opens a monitoring tab and drops the Entrance camera of the logical view on its first tile.</summary>
        internal static IEnumerable<Func<bool>> ShowEntrance()
        {
            if (Document(DocumentTask.DocumentType.Monitoring) == null)
                foreach (var step in Open("radMenuItem1", DocumentTask.DocumentType.Monitoring, 3)) yield return step;
            DocumentTask monitoring = Document(DocumentTask.DocumentType.Monitoring);
            TreeNode camera = ProgramRun.Field<TreeView>(monitoring, "treeView1").Nodes.Find(Entrance, true).Single();
            TilePanel tile = ProgramRun.Find<TilePanel>(monitoring).First();
            ProgramRun.Call(tile, "OnDragDrop", new DragEventArgs(new DataObject(camera), 0, 10, 10, DragDropEffects.Move, DragDropEffects.Move));
            yield return () => Viewer(tile) != null && Viewer(tile).DisplayedText == "Entrance LIVE";
        }

        internal static ImageViewerControl Viewer(Control tile)
        {
            return ProgramRun.Find<ImageViewerControl>(tile).FirstOrDefault();
        }

        [Test]
        public void ACameraFromTheProviderShowsInATileAndTheDashboardPlaysItBack()
        {
            ProgramRun.Run(StartTests.Login, GetType(), "CameraAndPlayback");
        }

        static IEnumerable<Func<bool>> CameraAndPlayback(ProgramRun run)
        {
            foreach (var step in Started()) yield return step;
            foreach (var step in ShowEntrance()) yield return step;
            DocumentTask monitoring = Document(DocumentTask.DocumentType.Monitoring);
            TilePanel tile = ProgramRun.Find<TilePanel>(monitoring).First();
            Assert.That(tile.CurrentCameraID, Is.EqualTo(Entrance));
            Click(ProgramRun.Field<PictureBox>(monitoring.dashboard1, "pictPlayback"));
            yield return () => Viewer(tile).DisplayedText.StartsWith("Entrance PLAYBACK ") && Viewer(tile).DisplayedText.EndsWith(" x1");
        }

        [Test]
        public void TheServerShowsNoCameraWhoseRecorderTheUserHasNoRightsFor()
        {
            ProgramRun.Run(StartTests.Login, GetType(), "CameraRights");
        }

        static IEnumerable<Func<bool>> CameraRights(ProgramRun run)
        {
            foreach (var step in Started()) yield return step;
            // A camera on a recorder that has no matrix row among the user's SOCs.
            ProgramRun.MainForm.camerasNVR["7f6c1d10-0000-4000-8000-000000000009"] = "NVR9";
            Func<string, bool> allowed = camera =>
            {
                var command = new System.Xml.XmlDocument();
                command.LoadXml("<DisplayCamera CameraID=\"" + camera + "\" StartTime=\"\"/>");
                return (bool)ProgramRun.Call(ProgramRun.MainForm, "AllowedToSeeCamera", command);
            };
            Assert.That(allowed(Entrance), Is.True);
            Assert.That(allowed("7f6c1d10-0000-4000-8000-000000000009"), Is.False);
        }

        [Test]
        public void AMonitoringLayoutIsSavedAndLoadedBack()
        {
            string file = Path.Combine(Environment.CurrentDirectory, "layout-test.xml");
            File.Delete(file);
            ProgramRun.Run(StartTests.Login, GetType(), "Layout");
            Assert.That(File.ReadAllText(file), Does.Contain("<SingleLayout"));
        }

        static void ChooseFile(ProgramRun run, string button)
        {
            run.OnDialog(form =>
            {
                if (!form.Visible || !form.Controls.OfType<Button>().Any(b => b.Text == button)) return false;
                form.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = Path.Combine(Environment.CurrentDirectory, "layout-test.xml");
                form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
                return true;
            });
        }

        static IEnumerable<Func<bool>> Layout(ProgramRun run)
        {
            File.Delete(Path.Combine(Environment.CurrentDirectory, "layout-test.xml"));
            foreach (var step in Started()) yield return step;
            foreach (var step in Open("radMenuItem1", DocumentTask.DocumentType.Monitoring, 3)) yield return step;
            foreach (var step in Open("radMenuItem2", DocumentTask.DocumentType.AlarmMonitoring, 2)) yield return step;
            VideoCanvas canvas = ProgramRun.Find<VideoCanvas>(Document(DocumentTask.DocumentType.Monitoring)).First();
            canvas.SwitchView(4);
            string[] names = ProgramRun.Find<DocumentTask>(ProgramRun.MainForm).Select(d => d.Text).ToArray();
            ChooseFile(run, "Save");
            ProgramRun.MainForm.BeginInvoke(new MethodInvoker(() => ProgramRun.Call(ProgramRun.MainForm, "miSave_Click", null, EventArgs.Empty)));
            yield return () => File.Exists(Path.Combine(Environment.CurrentDirectory, "layout-test.xml"));
            // Change the screen, then load the saved layout back.
            canvas.SwitchView(1);
            ChooseFile(run, "Open");
            ProgramRun.MainForm.BeginInvoke(new MethodInvoker(() => ProgramRun.Call(ProgramRun.MainForm, "miLoad_Click", null, EventArgs.Empty)));
            yield return () => !ProgramRun.Find<VideoCanvas>(ProgramRun.MainForm).Contains(canvas) && ProgramRun.Find<DocumentTask>(ProgramRun.MainForm).Count() == 2;
            Assert.That(ProgramRun.Find<DocumentTask>(ProgramRun.MainForm).Select(d => d.Text), Is.EqualTo(names));
            Assert.That(ProgramRun.Find<VideoCanvas>(Document(DocumentTask.DocumentType.Monitoring)).First().CurrentView, Is.EqualTo(4));
            Assert.That(ProgramRun.Field<Telerik.WinControls.UI.Docking.RadDock>(ProgramRun.MainForm, "radDock1").ActiveWindow.Text, Is.EqualTo(names[1]), "the active tab");
        }

        [Test]
        public void TheConfigurationTaskShowsTheLogicalViewAndInsertsUpdatesAndDeletesANode()
        {
            ProgramRun.Run(StartTests.Login, GetType(), "Configuration");
            Assert.That(Query("select id from LogicalView where name like 'Lobby%'"), Is.Empty);
            Assert.That(StartTests.Server.Received, Has.Some.EqualTo("<LogicalViewRefreshed/>"));
        }

        static RadTreeNode Node(RadTreeView tree, string text)
        {
            return tree.FindNodes(n => n.Text == text).FirstOrDefault();
        }

        static IEnumerable<Func<bool>> Configuration(ProgramRun run)
        {
            foreach (var step in Started()) yield return step;
            ProgramRun.Call(ProgramRun.MainForm, "miLogicalView_Click", null, EventArgs.Empty);
            ConfigViewControl config = null;
            yield return () => (config = ProgramRun.Find<ConfigViewControl>(ProgramRun.MainForm).FirstOrDefault()) != null;
            RadTreeView tree = ProgramRun.Find<RadTreeView>(config).First();
            Assert.That(tree.Nodes.Single().Text, Is.EqualTo("Site"));
            Assert.That(tree.FindNodes(n => true).Select(n => n.Text), Is.EquivalentTo(new[] { "Site", "Building A", "Main door", "Entrance", "Fire exit", "Parking gate", "Parking" }));

            // Insert an area under Building A.
            Node(tree, "Building A").Selected = true;
            Click(Named<PictureBox>(config, "pictAdd"));
            Named<TextBox>(config, "txtName").Text = "Lobby";
            Named<ComboBox>(config, "cmbType").SelectedItem = LogicalViewLogic.EntityType.Area;
            Named<ComboBox>(config, "cmbSOC").SelectedIndex = 0;
            Click(Named<PictureBox>(config, "pictApply"));
            yield return () => Node(tree, "Lobby") != null && !Convert.IsDBNull(((DataRowView)Node(tree, "Lobby").DataBoundItem)["id"]);
            Assert.That(Node(tree, "Lobby").Parent.Text, Is.EqualTo("Building A"));

            // Update its name.
            Node(tree, "Lobby").Selected = true;
            Named<TextBox>(config, "txtName").Text = "Lobby 2";
            Click(Named<PictureBox>(config, "pictApply"));
            yield return () => NameInDatabase("Lobby 2");

            // Delete it.
            Node(tree, "Lobby 2").Selected = true;
            run.Answer("Delete this node", "Yes");
            Click(Named<PictureBox>(config, "pictDelete"));
            yield return () => Node(tree, "Lobby 2") == null && Node(tree, "Building A") != null;
        }

        static bool NameInDatabase(string name)
        {
            Database.DB db = MainForm.myDBManager.DBGetNewConnection();
            db.Init("test");
            db.Connect();
            Database.DBDataReader reader = db.CreateCommand("select id from LogicalView where name = 'Lobby 2'").ExecuteReader();
            bool found = reader.Read();
            reader.Close();
            db.Close();
            return found;
        }
    }

    internal static class GridRows
    {
        /// <summary>The rows as the grid shows them.</summary>
        internal static IEnumerable<DataGridViewRow> ViewRows(this DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>();
        }
    }
}
