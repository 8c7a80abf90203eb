using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using NUnit.Framework;

namespace Ocularis.Tests
{
    public class NvrAdapterRepositoryTests
    {
        private const string AdapterSource = @"
using System;
using System.Collections.Generic;
namespace TestAdapters
{
    public abstract class LoopAdapterBase : Ocularis.INVRAdapter, Ocularis.IInfoDispatcher
    {
        public bool Detect(string host, TimeSpan timeout) { return true; }
        public Ocularis.ICamera GetCameraById(string id) { return null; }
        public string GetErrorString() { return """"; }
        public Ocularis.LoginResult Login(string host, string user, string pass, Ocularis.Authentication auth, TimeSpan timeout) { return Ocularis.LoginResult.Success; }
        public void Logout() { }
        public string Protocol() { return ""Loop protocol""; }
        public string ServerProductName() { return ""Loop""; }
        public void Shutdown() { }
        public IEnumerable<Ocularis.ICamera> Cameras() { return new Ocularis.ICamera[0]; }
        public IEnumerable<Ocularis.IMicrophone> Mics() { return new Ocularis.IMicrophone[0]; }
        public IEnumerable<Ocularis.ISpeaker> Speakers() { return new Ocularis.ISpeaker[0]; }
        public IEnumerable<Ocularis.ITrigger> Triggers() { return new Ocularis.ITrigger[0]; }
        public IEnumerable<Ocularis.IInput> Inputs() { return new Ocularis.IInput[0]; }
        public IEnumerable<Ocularis.IRelay> Relays() { return new Ocularis.IRelay[0]; }
        public IEnumerable<Ocularis.IAlert> Alerts() { return new Ocularis.IAlert[0]; }
        public Ocularis.IUserRights UserRights() { return null; }
        public bool GetClientLogOffPrivilege(string username, string password, byte type) { return false; }
        public void StartPushVideo(int port) { }
        public void StopPushVideo() { }
        public void SendCamera(Ocularis.ICamera cam, Ocularis.IRecipient recipient) { }
        public IEnumerable<Ocularis.IRecipient> Recipients() { return new Ocularis.IRecipient[0]; }
        public event Ocularis.InfoDispatchEvent OnMessageForRecipient;
        public event EventHandler<Ocularis.RecipientsEventArgs> RecipientsChanged;
    }

    public class LoopAdapter : LoopAdapterBase
    {
    }
}";

        /// <summary>
        /// The repository scans once per application domain, so the Adapters folder beside this
        /// assembly gets its adapter (and a file that is no assembly) before the first use.
        /// </summary>
        [OneTimeSetUp]
        public void BuildAdaptersFolder()
        {
            string bin = Path.GetDirectoryName(typeof(NvrAdapterRepository).Assembly.Location);
            string adapters = Path.Combine(bin, "Adapters");
            Directory.CreateDirectory(adapters);
            File.WriteAllText(Path.Combine(adapters, "Broken.dll"), "not an assembly");
            var parameters = new CompilerParameters(new[]
            {
                "System.dll",
                Path.Combine(bin, "Ocularis.dll"),
                Path.Combine(bin, "Ocularis.InfoDispatcher.dll"),
            }, Path.Combine(adapters, "LoopAdapter.dll"));
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, AdapterSource);
            Assert.IsFalse(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            NvrAdapterRepository.UseExecutingAssembly.Set();
        }

        [Test]
        public void FindsAndCreatesTheAdapterInTheAdaptersFolder()
        {
            var found = NvrAdapterRepository.GetAvailable();

            Assert.AreEqual(1, found.Count, "the file that is no assembly and the abstract base are skipped");
            var description = found[0];
            Assert.AreEqual("Loop protocol", description.ToString());
            Assert.AreEqual(LoginResult.Success, description.GetINVRAdapter().Login("h", "u", "p", Authentication.BASIC, TimeSpan.Zero));
            Assert.IsTrue(description.IsInfoDispatcher);
            Assert.AreSame(description.GetINVRAdapter(), description.GetIInfoDispatcher());
            Assert.IsFalse(description.IsLayoutServer);
            Assert.IsNull(description.GetILayoutServer());
        }

        [Test]
        public void GetAvailableStartsNewInstancesAndClonesCreateTheirOwn()
        {
            var description = NvrAdapterRepository.GetAvailable()[0];
            INVRAdapter first = description.GetINVRAdapter();
            Assert.AreSame(first, description.GetINVRAdapter());

            Assert.AreNotSame(first, NvrAdapterRepository.GetAvailable()[0].GetINVRAdapter());
            var clone = (NvrAdapterRepository.NVRAdapterDescription)description.Clone();
            Assert.AreNotSame(description.GetINVRAdapter(), clone.GetINVRAdapter());
            Assert.IsTrue(clone.Equals(description));
        }

        [Test]
        public void AnAdapterOfAnotherContractCopyHasNoNameAndSortsWithTheOthers()
        {
            // Found by the interface's name, but not castable to this contract's interface.
            var parameters = new CompilerParameters(new[] { "System.dll" }) { GenerateInMemory = true };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "namespace Ocularis { public interface INVRAdapter { string Protocol(); } } public class ForeignAdapter : Ocularis.INVRAdapter { public string Protocol() { return \"Foreign\"; } }");
            Assert.IsFalse(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            var foreign = new NvrAdapterRepository.NVRAdapterDescription(results.CompiledAssembly, results.CompiledAssembly.GetType("ForeignAdapter"), false, false, false, false, false, false, false, false);

            var descriptions = NvrAdapterRepository.GetAvailable();
            descriptions.Add(foreign);
            descriptions.Sort();
            Assert.AreEqual(new[] { "", "Loop protocol" }, descriptions.Select(d => d.ToString()));
        }
    }
}
