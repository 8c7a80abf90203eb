using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Analytics;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The analytics pages whose views now reach their view models' members.
    /// </summary>
    public class VcaPagesJobTests
    {
        private static VcaUnavailableRule Unavailable(string thirdPartyId, string name)
        {
            return new VcaUnavailableRule { Rule = new VideoAnalysisRuleGeneric { ThirdPartyID = thirdPartyId, RuleName = name } };
        }

        /// <summary>
        /// The unavailable rules page lists the channel's unavailable rules from the repository its layer gives it; its
        /// delete hands on the third-party ids of the rules chosen in its list (the view's selection), delete-all those
        /// of every rule.
        /// </summary>
        [Test]
        public void TheUnavailableRulesPageDeletesTheRulesChosenInItsListOrAllOfThem()
        {
            var channel = new VcaApiChannelEntity();
            channel.UnavailableRules.AddRange(new[] { Unavailable("r1", "Gate"), Unavailable("r2", "Hall"), Unavailable("r3", "Yard") });
            var repository = new UnavailableRulesViewModelRepository();
            var deleted = new List<string>();
            var page = new VcaUnavailableRulesConfigPageViewModel(repository) { DeleteRules = ids => deleted.AddRange(ids) };
            repository.Update(channel);
            CollectionAssert.AreEqual(new[] { "Gate", "Hall", "Yard" }, page.Rules.Select(r => r.Name));

            page.SelectedRules = page.Rules.Where(r => r.Name != "Hall").ToList();
            page.DeleteCommand.Execute(null);
            CollectionAssert.AreEqual(new[] { "r1", "r3" }, deleted);

            deleted.Clear();
            page.DeleteAllCommand.Execute(null);
            CollectionAssert.AreEqual(new[] { "r1", "r2", "r3" }, deleted);
        }
    }
}
