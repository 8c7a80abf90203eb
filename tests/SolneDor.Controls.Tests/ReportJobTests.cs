using System.Linq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// Report mode's user query as its panel offers it. (The panels list their items through the dispatcher, which
    /// Mono's WindowsBase can't give them, so the queries of a logged-in installation are followed through the code.)
    /// </summary>
    public class ReportJobTests
    {
        /// <summary>
        /// The user panel's groups of user events: the query asks for the types of the checked groups, and for those
        /// of every group while none is checked.
        /// </summary>
        [Test]
        public void AUserQueryAsksForTheTypesOfTheCheckedGroupsOrOfAllWhenNoneIsChecked()
        {
            var panel = new UserQueryPanelViewModel();
            Assert.That(panel.GetEventTypes(), Is.SupersetOf(new[] { EventType.EVT_CLIENT_LOGGEDON, EventType.EVT_CLIENT_MODE_CHANGED, EventType.SharingCreated }));

            panel.EventTypes.Single(group => group.DisplayName == Resource1.ReportMode_UserEvents_Logon).IsChecked = true;
            Assert.That(panel.GetEventTypes(), Is.EquivalentTo(new[] { EventType.EVT_CLIENT_LOGGEDON, EventType.EVT_CLIENT_LOGGEDOFF }));
        }
    }
}
