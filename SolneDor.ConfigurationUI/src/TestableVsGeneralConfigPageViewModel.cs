/*
 * A test subclass of VSGeneralConfigPageViewModel that routes entity agent calls to a Moq mock, so
 * adding and deleting entities always return Error.OK without a server. UpdateEntity does nothing.
 * UpdateViewModel refreshes the Enabled and AllowDisabling multi-config wrappers from VideoSource,
 * generates missing actions and, unless a conversion is in progress, deletes redundant ones.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Moq;

namespace SolneDor.ConfigurationUI
{
    public class TestableVsGeneralConfigPageViewModel : VSGeneralConfigPageViewModel
    {
        public TestableVsGeneralConfigPageViewModel(MultiVideoSourceConfiguration videoSource)
            : base(videoSource)
        {
            NextId = 1000;

            EntityAgentMock = new Mock<EntityAgent>();
            // Returns receives NextId++ evaluated once at setup, so the mocked NextId yields 1000
            // on every read while the field moves on to 1001.
            EntityAgentMock.SetupGet(x => x.NextId).Returns(NextId++);
            EntityAgentMock.Setup(a => a.AddEntity(It.IsAny<HeavyweightEntity>(), It.IsAny<long>(),
                                                    It.IsAny<long>(), It.IsAny<long>(),
                                                    It.IsAny<long>(), It.IsAny<VmsTimeout>())
                                    ).Returns(Error.OK);
            EntityAgentMock.Setup(a => a.DeleteEntity(It.IsAny<long>(), It.IsAny<VmsTimeout>())).Returns(Error.OK);
        }

        private Mock<EntityAgent> EntityAgentMock;
        private long NextId;

        protected override EntityAgent EntityAgent
        {
            get
            {
                return EntityAgentMock.Object;
            }
        }

        /// <summary>
        /// Makes the protected mock-backed EntityAgent reachable from tests.
        /// </summary>
        public EntityAgent EntityAgent2
        {
            get
            {
                return EntityAgent;
            }
        }

        public override void UpdateEntity()
        {
        }

        public override void UpdateViewModel()
        {
            // IgnoreModified is set to true before the wrappers are refreshed and is not reset by
            // this method.
            IgnoreModified = true;

            // Each wrapper is created only on the first call; later calls reuse it, push the
            // current VideoSource value into it and attach the change handler again.
            if (Enabled == null)
            {
                Enabled = new MultiConfigViewModel<bool>(VideoSource.Enabled);
            }

            Enabled.UpdateViewModel(VideoSource.Enabled);
            // Plain assignment rather than +=, so repeated updates leave exactly one handler
            // attached.
            Enabled.ValueChanged = OnMultiConfigValueChanged;

            if (AllowDisabling == null)
            {
                AllowDisabling = new MultiConfigViewModel<bool>(VideoSource.AllowDisabling);
            }

            AllowDisabling.UpdateViewModel(VideoSource.AllowDisabling);
            AllowDisabling.ValueChanged = OnMultiConfigValueChanged;

            GenerateMissingActions();

            if (!ConversionInProgress)
            {
                DeleteRedundantActions();
            }
        }
    }
}
