using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using SolneDor.DVRPluginAPI;
using SolneDor.PluginLoading.Tests;

namespace SolneDor.DVRPluginBase.Tests
{
    public class DVRPluginLoaderTests
    {
        private string _root;
        private string _startDirectory;

        [SetUp]
        public void StartFourFoldersBelowTheInstallation()
        {
            // The loader looks in ..\..\..\..\DVRPlugins\x86 from the current directory.
            _root = Path.Combine(Path.GetTempPath(), "dvrplugins-" + Guid.NewGuid().ToString("N"));
            var start = Directory.CreateDirectory(Path.Combine(_root, "bin", "a", "b", "c")).FullName;
            _startDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = start;
        }

        [TearDown]
        public void GoBack()
        {
            Environment.CurrentDirectory = _startDirectory;
        }

        [Test]
        public void LoadPlugins_FindsAndCreatesThePluginInItsFolderAndSkipsOtherDlls()
        {
            var folder = Path.Combine(_root, "DVRPlugins", "x86", "Sample");
            PluginEmitter.Emit(typeof(DVRPlugin), folder, "SampleDvrPlugin");
            File.WriteAllText(Path.Combine(folder, "native.dll"), "not an assembly");
            var log = new List<string>();
            var loader = new DVRPluginLoader();
            loader.LogEvent += log.Add;

            var plugins = loader.LoadPlugins();

            Assert.AreEqual(1, plugins.Count);
            Assert.AreEqual("SampleDvrPlugin", plugins[0].DVRPlugin.GetType().FullName);
            Assert.AreSame(plugins[0].TypeOfPlugin, plugins[0].DVRPlugin.GetType());
            Assert.AreEqual(folder, plugins[0].PluginPath);
            Assert.That(log, Has.Some.StartsWith("Skip: ").And.EndsWith("native.dll"));
        }
    }
}
