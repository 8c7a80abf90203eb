using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>The rules and error paths the start rests on.</summary>
    [TestFixture, Apartment(ApartmentState.STA), NonParallelizable]
    public class RuleTests
    {
        static StartTests start = new StartTests();

        [OneTimeSetUp]
        public void Setup() { start.StartServer(); }

        [OneTimeTearDown]
        public void TearDown() { start.StopServer(); }

        [Test]
        public void CommandLineKeysMatchAnywhereInAnArgument()
        {
            var parser = new CommandLineParser(new[] { "username:first", "/USERNAME:second", "/password" });
            Assert.That(parser.GetValue("username"), Is.EqualTo("first"), "a key at the start matches; the first match wins");
            Assert.That(parser.GetValue("password"), Is.EqualTo("/password"), "no colon: the whole argument");
            Assert.That(parser.GetValue("domain"), Is.EqualTo(""));
        }

        [Test]
        public void EveryMissingMandatorySettingIsNamedBeforeTheProgramCloses()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vplus-mandatory");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "configV+.xml"),
                "<Params><Param Name=\"accesscontrolusername\" Value=\"\"/><Param Name=\"AccessControlPassword\" Value=\"\"/><Param Name=\"Language\"/></Params>");
            Environment.CurrentDirectory = folder;
            List<string> messages;
            try
            {
                messages = ProgramRun.Run(StartTests.Login, GetType(), "Nothing", 30);
            }
            finally
            {
                Environment.CurrentDirectory = StartTests.Folder;
            }
            Assert.That(messages, Is.EqualTo(new[]
            {
                "Value for param 'language' was not defined , defaulting to empty string",
                "The mandatory paramater 'TCPAddress' in the XML file is mising. Please update the XML file and restart.",
                "The mandatory paramater 'CompanyName' in the XML file is mising. Please update the XML file and restart.",
                "Application will now close"
            }));
        }

        static IEnumerable<Func<bool>> Nothing(ProgramRun run)
        {
            yield break;
        }

        [Test]
        public void AWrongPasswordIsRefusedAndAskedForAgain()
        {
            ProgramRun.Run(new[] { "/username:operator", "/password:wrong" }, GetType(), "Refused");
            Assert.That(StartTests.Server.Received, Has.Some.EqualTo("<Authorize User=\"operator\" Password=\"wrong\"/>"));
        }

        static IEnumerable<Func<bool>> Refused(ProgramRun run)
        {
            authorize dialog = null;
            yield return () => (dialog = Application.OpenForms.OfType<authorize>().FirstOrDefault()) != null
                               && ProgramRun.Find<Label>(dialog).Any(l => l.Name == "lblMessage" && l.Text == "Not authorized");
            Assert.That(dialog.password, Is.Empty, "the refused password is cleared");
            Assert.That(MainForm.userID, Is.EqualTo(0));
        }
    }
}
