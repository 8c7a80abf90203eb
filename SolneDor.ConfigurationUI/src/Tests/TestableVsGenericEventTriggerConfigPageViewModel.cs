/*
 * A test subclass of VSGenericEventTriggersConfigPageViewModel whose entity agent is a Moq mock
 * that returns Error.OK for every add and delete, so trigger entities can be generated and removed
 * without a server. UpdateEntity does nothing. UpdateViewModel runs the base update, then
 * generates generic trigger events and, when no conversion is in progress, deletes redundant
 * trigger entities.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using Moq;

namespace SolneDor.ConfigurationUI.Tests
{
    public class TestableVsGenericEventTriggerConfigPageViewModel : VSGenericEventTriggersConfigPageViewModel
    {
        public TestableVsGenericEventTriggerConfigPageViewModel()
        {
            NextId = 1000;

            EntityAgentMock = new Mock<EntityAgent>();
            // NextId++ is evaluated only once, when the setup is registered, so every read of the
            // mocked NextId returns 1000.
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

        public override void UpdateEntity()
        {
        }

        public override void UpdateViewModel()
        {
            // IgnoreModified is set before the base update and the generation steps, and it stays
            // true afterwards.
            IgnoreModified = true;

            // The base update runs first, so trigger generation and cleanup work on the refreshed
            // state.
            base.UpdateViewModel();
            GenerateGenericTriggerEvents();

            if (!ConversionInProgress)
            {
                DeleteRedundantGenericEventTriggerEntities();
            }
        }
    }
}
