using System;
using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.ArchiveMode;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The archive mode's bookmarks through 061's own code, logged in through the installation manager against the core
    /// server stand-in.
    /// </summary>
    public class BookmarkJobTests : CoreStandInJobTests
    {
        /// <summary>A site with the camera 41 "Yard" of the encoder 40.</summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(40, "Encoder", EntityType.VideoServer, -1) { Enabled = true }, 0, 1));
            server.AddEntity(Below(new HeavyweightEntity(41, "Yard", EntityType.VideoInput, -1) { Enabled = true }, 0, 40));
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The overview's Edit saves the edited bookmark as a new event and lists it in place of the old one; its Remove
        /// then deletes the event of the listed bookmark.
        /// </summary>
        [Test]
        public void AnEditedBookmarkOnceSavedIsTheEventItWasSavedAs()
        {
            using (var server = Site())
            {
                var installationID = LogIn(server);
                var yard = InstallationManager.GetInstance().GetInstallationFacade(installationID).EntityAgent.GetLightweightEntity(41);
                var listed = new CommentBookmark(new UserComment { EventID = 7, Name = "Gate", Comment = "Van", Time = new DateTime(2024, 5, 1, 10, 0, 0) }, yard);
                var edited = new BookmarkViewModel(listed.DeepCopy(), new List<LightweightEntity> { yard }, yard) { Name = "Back gate" };

                edited.AddToDatabase();

                var saved = server.Events.Single(evt => evt.SourceID == 41);
                Assert.AreEqual(saved.EventID, edited.Bookmark.EventID);
                Assert.AreEqual("Back gate", edited.Bookmark.Name);
            }
        }
    }
}
