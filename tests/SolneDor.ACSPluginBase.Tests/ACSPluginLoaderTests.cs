using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using SolneDor.ACSPluginAPI;
using SolneDor.PluginLoading.Tests;

namespace SolneDor.ACSPluginBase.Tests
{
    public class ACSPluginLoaderTests
    {
        private string _root;
        private string _startDirectory;

        [SetUp]
        public void StartFourFoldersBelowTheInstallation()
        {
            // The loader looks in ..\..\..\..\ACSPlugins\x86 from the current directory.
            _root = Path.Combine(Path.GetTempPath(), "acsplugins-" + Guid.NewGuid().ToString("N"));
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
        public void LoadPlugins_FindsAndCreatesThePluginInItsFolder()
        {
            var folder = Path.Combine(_root, "ACSPlugins", "x86", "Doors");
            PluginEmitter.Emit(typeof(ACSPlugin), folder, "SampleAcsPlugin");

            var plugins = new ACSPluginLoader().LoadPlugins();

            Assert.AreEqual(1, plugins.Count);
            Assert.AreEqual("SampleAcsPlugin", plugins[0].ACSPlugin.GetType().FullName);
            Assert.AreSame(plugins[0].TypeOfPlugin, plugins[0].ACSPlugin.GetType());
            Assert.AreEqual(folder, plugins[0].PluginPath);
        }

        [Test]
        public void LoadPlugins_WithoutPluginFolder_LogsAndReturnsNone()
        {
            var log = new List<string>();
            var loader = new ACSPluginLoader();
            loader.LogEvent += log.Add;

            Assert.IsEmpty(loader.LoadPlugins());
            Assert.That(log, Has.One.Contains("DirectoryNotFoundException"));
        }
    }
}
