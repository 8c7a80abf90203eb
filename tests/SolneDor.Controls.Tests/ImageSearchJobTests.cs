using NUnit.Framework;
using SolneDor.Base;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The image search's feedback window, whose buttons answer through the view model's commands.
    /// </summary>
    public class ImageSearchJobTests
    {
        [Test]
        public void SearchLaterSearchesForwardsAndSearchEarlierBackwards()
        {
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
            var feedback = new ISearchUserFeedbackWindowViewModel();

            feedback.SearchLaterCommand.Execute(null);
            Assert.AreEqual(ISearchUserFeedbackResult.SearchForwards, feedback.Feedback);

            feedback.SearchEarlierCommand.Execute(null);
            Assert.AreEqual(ISearchUserFeedbackResult.SearchBackwards, feedback.Feedback);
        }
    }
}
