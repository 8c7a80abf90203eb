using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Moq;
using NUnit.Framework;
using Ocularis;

namespace NetDVMSLayoutParser.Tests
{
    public class NetDVMSLayoutTests
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServerNs = "urn:server";
        private const string App = ", VideoOS.RemoteClient.Application";
        private const string Layout2x2 = "VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout2x2" + App;

        private const string LobbyGroup =
            "<viewgroup><groups><group displayname='Lobby views' id='sub-1' shortcut=''><groups/><views>"
            + "<view id='view-1' displayname='Lobby' shortcut='1' viewlayouttype='" + Layout2x2 + "'><viewitems>"
            + "<viewitem id='vi-1' displayname='Door' shortcut='' type='VideoOS.RemoteClient.Application.Data.ContentTypes.CameraContentType.CameraViewItem" + App + "'>"
            + "<iteminfo cameraid='cam-1' imagequality='80' framerate='5' maintainimageaspectratio='False' keepimagequalitywhenmaximized='True'/></viewitem>"
            + "<viewitem id='vi-2' displayname='Tour' shortcut='' type='VideoOS.RemoteClient.Plugin.Carrousel.CarrouselViewItem, VideoOS.RemoteClient.Plugin.Carrousel'>"
            + "<iteminfo interval='20' imagequality='100' framerate='0' maintainimageaspectratio='True'>"
            + "<carousel-item><show-time>5</show-time><device-id>cam-1</device-id></carousel-item>"
            + "<carousel-item><show-time></show-time><device-id>cam-2</device-id></carousel-item></iteminfo></viewitem>"
            + "<viewitem id='vi-3' displayname='Map' shortcut='' type='VideoOS.RemoteClient.Plugin.HtmlViewItem.HtmlViewItem, VideoOS.RemoteClient.Plugin.HtmlViewItem'>"
            + "<iteminfo url='http%3a%2f%2fintranet%2fmap'/></viewitem>"
            + "<viewitem id='vi-4' displayname='Push' shortcut='' type='VideoOS.RemoteClient.Plugin.Matrix.MatrixViewItem, VideoOS.RemoteClient.Plugin.Matrix'>"
            + "<iteminfo matrixwindow='1' matrixport='5100' matrixpassword='pw' imagequality='100' framerate='0' maintainimageaspectratio='True'/></viewitem>"
            + "</viewitems><properties/></view></views><properties/></group></groups></viewgroup>";

        /// <summary>
        /// A recorder that answers the layout requests from the groups and data it holds, and keeps
        /// the data a save sends.
        /// </summary>
        private class Recorder
        {
            public readonly Mock<INVRAdapter> Adapter = new Mock<INVRAdapter>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public readonly List<XmlDocument> Saved = new List<XmlDocument>();
            public bool Refuse;

            public Recorder(string groups)
            {
                var cameras = new Dictionary<string, ICamera>();
                Adapter.Setup(a => a.GetCameraById(It.IsAny<string>())).Returns((string id) =>
                {
                    if (!cameras.ContainsKey(id))
                    {
                        var camera = new Mock<ICamera>();
                        camera.Setup(c => c.GetID()).Returns(id);
                        camera.Setup(c => c.GetLiveUrl()).Returns("rtsp://" + id);
                        camera.Setup(c => c.HasLive()).Returns(true);
                        cameras[id] = camera.Object;
                    }
                    return cameras[id];
                });
                var soap = Adapter.As<ISoapHandler>();
                soap.Setup(s => s.GetServerNS()).Returns(ServerNs);
                soap.Setup(s => s.GetTokenString()).Returns("token-1");
                soap.Setup(s => s.PostSoapRequest("GetViewGroups", It.IsAny<string>(), It.IsAny<TimeSpan>()))
                    .Returns(Envelope("<GetViewGroupsResponse xmlns='urn:server'><GetViewGroupsResult>" + groups + "</GetViewGroupsResult></GetViewGroupsResponse>"));
                soap.Setup(s => s.PostSoapRequest("GetViewGroupData", It.IsAny<string>(), It.IsAny<TimeSpan>())).Returns((string c, string request, TimeSpan t) =>
                    Envelope("<GetViewGroupDataResponse xmlns='urn:server'><GetViewGroupDataResult><ViewGroupData>"
                        + Data[request.Replace("<viewGroupId>", "").Replace("</viewGroupId>", "")]
                        + "</ViewGroupData></GetViewGroupDataResult></GetViewGroupDataResponse>"));
                soap.Setup(s => s.PostRawSoapRequest("SetViewGroupData", It.IsAny<string>(), It.IsAny<TimeSpan>())).Returns((string c, string request, TimeSpan t) =>
                {
                    if (Refuse)
                        return null;
                    var doc = new XmlDocument();
                    doc.LoadXml(request);
                    Saved.Add(doc);
                    return Envelope("");
                });
            }

            private static string Envelope(string body)
            {
                return "<soap:Envelope xmlns:soap='" + Soap + "'><soap:Body>" + body + "</soap:Body></soap:Envelope>";
            }

            public NetDVMSLayoutGroup Load()
            {
                var names = new XmlNamespaceManager(new NameTable());
                names.AddNamespace("soap", Soap);
                names.AddNamespace("server", ServerNs);
                var root = new NetDVMSLayoutGroup();
                root.Load(Adapter.Object, names);
                return root;
            }
        }

        private static string GroupInfo(string id, string name, string readOnly)
        {
            return "<ViewGroupInfo><Id>" + id + "</Id><Name>" + name + "</Name><ReadOnly>" + readOnly + "</ReadOnly></ViewGroupInfo>";
        }

        private static string GroupData(int version, string viewGroup)
        {
            return "<DataVersion>" + version + "</DataVersion><XmlVersion>1</XmlVersion><ViewGroupDataXml>"
                + viewGroup.Replace("<viewgroup>", "<viewgroup xmlns=''>") + "</ViewGroupDataXml>";
        }

        private static ILayoutGroup Child(ILayoutGroup group, string name)
        {
            return group.ChildGroups().Single(g => g.GetDisplayName() == name);
        }

        private static Layout LayoutNamed(ILayoutGroup group, string name)
        {
            return group.Layouts().Single(l => l.GetDisplayName() == name);
        }

        [Test]
        public void LayoutIsParsedFromTheServerAndWrittenBack()
        {
            var recorder = new Recorder(GroupInfo("g1", "Main", "false"));
            recorder.Data["g1"] = GroupData(7, LobbyGroup);
            NetDVMSLayoutGroup root = recorder.Load();

            ILayoutGroup lobbyViews = Child(Child(root, "Main"), "Lobby views");
            string auga = LayoutNamed(lobbyViews, "Lobby").GetAugaString();
            StringAssert.StartsWith("vport: 0, 0.000, 0.000, 0.500, 0.500\r\nsalvo: 0, 0, 0,rtsp://cam-1&q=80\r\n"
                + "keepaspect: 0,0\nconstantquality: 0,1\nframerate: 0,5\nquality: 0,80\n", auga);
            StringAssert.Contains("salvo: 1, 0, 5000,rtsp://cam-1&q=100\r\nsalvo: 1, 0, 20000,rtsp://cam-2&q=100\r\n", auga);
            StringAssert.Contains("url: 2, 0.000, 0.500, 0.500, 1.000, \"http://intranet/map\"", auga);
            StringAssert.EndsWith("sequence: 3" + Environment.NewLine, auga);
            Assert.AreEqual(5100, ((NetDVMSLayout)LayoutNamed(lobbyViews, "Lobby")).GetMatrixPort());

            Assert.IsTrue(lobbyViews.SetDisplayName("Entrance views"));
            Layout added = lobbyViews.AddLayout(NetDVMSLayoutTemplate.GetLayoutTemplates()[0], "Gate");
            added.Viewports().Single().SetCamera(recorder.Adapter.Object.GetCameraById("cam-2"));
            Assert.IsTrue(root.Changed);
            root.Save();

            Assert.IsFalse(root.Changed);
            XmlDocument saved = recorder.Saved.Single();
            var names = new XmlNamespaceManager(saved.NameTable);
            names.AddNamespace("server", ServerNs);
            Assert.AreEqual("token-1", saved.SelectSingleNode("//server:token", names).InnerText);
            Assert.AreEqual("g1", saved.SelectSingleNode("//server:viewGroupId", names).InnerText);
            XmlNode data = saved.SelectSingleNode("//server:viewGroupdata", names);
            Assert.AreEqual("8", data.SelectSingleNode("server:DataVersion", names).InnerText);

            var reread = new Recorder(GroupInfo("g1", "Main", "false"));
            reread.Data["g1"] = data.InnerXml;
            ILayoutGroup entrance = Child(Child(reread.Load(), "Main"), "Entrance views");
            Assert.AreEqual(auga, LayoutNamed(entrance, "Lobby").GetAugaString());
            StringAssert.StartsWith("vport: 0, 0.000, 0.000, 1.000, 1.000\r\nsalvo: 0, 0, 0,rtsp://cam-2&q=100\r\n",
                LayoutNamed(entrance, "Gate").GetAugaString());
        }

        [Test]
        public void ReadOnlyAndTopLevelGroupsRefuseChanges()
        {
            var recorder = new Recorder(GroupInfo("g1", "Main", "false") + GroupInfo("g2", "Shared", "true") + GroupInfo("g3", "Bad", "yes"));
            recorder.Data["g1"] = GroupData(1, LobbyGroup);
            recorder.Data["g2"] = GroupData(1, LobbyGroup);
            recorder.Data["g3"] = GroupData(1, LobbyGroup);
            NetDVMSLayoutGroup root = recorder.Load();

            CollectionAssert.AreEqual(new[] { "Main", "Shared" }, root.ChildGroups().Select(g => g.GetDisplayName()).ToArray(), "a group that fails to parse is skipped");
            ILayoutGroup main = Child(root, "Main");
            Assert.IsFalse(main.CanAddLayout());
            Assert.IsFalse(main.CanChangeName());
            Assert.IsFalse(root.CanDeleteChildGroup(main));
            root.DeleteChildGroup(main);
            Assert.AreEqual(2, root.ChildGroups().Count());
            Assert.IsTrue(Child(main, "Lobby views").CanAddLayout());

            ILayoutGroup shared = Child(Child(root, "Shared"), "Lobby views");
            Assert.IsTrue(shared.IsReadOnly(), "read-only comes down from the top-level group");
            Assert.IsFalse(shared.CanAddLayout());
            Assert.IsFalse(shared.SetDisplayName("Renamed"));
            Assert.AreEqual("Lobby views", shared.GetDisplayName());
        }

        [Test]
        public void APushPaneWithoutTheOptionalVideoSettingsSavesANewPort()
        {
            var recorder = new Recorder(GroupInfo("g1", "Main", "false"));
            recorder.Data["g1"] = GroupData(1, LobbyGroup.Replace(" imagequality='100' framerate='0' maintainimageaspectratio='True'/></viewitem></viewitems>", "/></viewitem></viewitems>"));
            NetDVMSLayoutGroup root = recorder.Load();
            var lobby = (NetDVMSLayout)LayoutNamed(Child(Child(root, "Main"), "Lobby views"), "Lobby");

            ((NetDVMSPushVideoContent)lobby.Viewports().Last().GetContent()).MatrixPort = 5200;
            root.Save();

            Assert.AreEqual("5200", recorder.Saved.Single().SelectSingleNode("//iteminfo[@matrixwindow='1']/@matrixport").Value);
        }

        [Test]
        public void RefusedSaveKeepsTheChangesAndClearingThePushPaneEndsTheMatrix()
        {
            var recorder = new Recorder(GroupInfo("g1", "Main", "false"));
            recorder.Data["g1"] = GroupData(3, LobbyGroup);
            NetDVMSLayoutGroup root = recorder.Load();
            var lobby = (NetDVMSLayout)LayoutNamed(Child(Child(root, "Main"), "Lobby views"), "Lobby");
            Assert.IsTrue(lobby.IsNetMatrix());

            lobby.Viewports().Last().ClearViewport();

            Assert.IsFalse(lobby.IsNetMatrix());
            StringAssert.DoesNotContain("sequence:", lobby.GetAugaString());
            recorder.Refuse = true;
            root.Save();
            Assert.IsTrue(root.Changed, "a refused save leaves the group to be sent again");
            recorder.Refuse = false;
            root.Save();
            Assert.IsFalse(root.Changed);
            var names = new XmlNamespaceManager(new NameTable());
            names.AddNamespace("server", ServerNs);
            Assert.AreEqual("5", recorder.Saved.Single().SelectSingleNode("//server:viewGroupdata/server:DataVersion", names).InnerText, "each try raises the version");
        }

        [Test]
        public void APushPaneTurnedIntoAWebPageCanBeChangedAgain()
        {
            var recorder = new Recorder(GroupInfo("g1", "Main", "false"));
            recorder.Data["g1"] = GroupData(1, LobbyGroup);
            var lobby = (NetDVMSLayout)LayoutNamed(Child(Child(recorder.Load(), "Main"), "Lobby views"), "Lobby");
            ViewPort push = lobby.Viewports().Last();

            push.CreateContent(NetDVMSViewPort.GetContentTypes().Single(c => c.m_strGuid.StartsWith("VideoOS.RemoteClient.Plugin.HtmlViewItem")));
            push.SetCamera(recorder.Adapter.Object.GetCameraById("cam-2"));

            Assert.IsFalse(lobby.IsNetMatrix());
            StringAssert.Contains("rtsp://cam-2", lobby.GetAugaString());
        }
    }
}
