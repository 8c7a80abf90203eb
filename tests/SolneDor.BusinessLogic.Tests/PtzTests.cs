using System;
using System.Collections.Concurrent;
using System.Threading;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;

namespace SolneDor.BusinessLogic.Tests
{
    /// <summary>
    /// The PTZ commands of 059 as a camera gets them.
    /// </summary>
    public class PtzTests
    {
        /// <summary>
        /// A camera whose commands go out once the pass that asked for them is over, as they do when the pass is
        /// quicker than the tasks that send them.
        /// </summary>
        private class Camera : ITimedPTZHandler
        {
            private PTZState _required = Unset();
            private PTZState _requested = Unset();
            public readonly ManualResetEventSlim PassDone = new ManualResetEventSlim();
            public ICameraProxy Proxy;

            private static PTZState Unset() =>
                new PTZState(int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, 0, 0, 0, 0, 0, 0)
                {
                    UserProfile = new Profile { ID = 30 }
                };

            public ref PTZState RequiredPTZState => ref _required;
            public ref PTZState RequestedPTZState => ref _requested;
            public HeavyweightEntity Entity => null;
            public void DoTimedPTZ() { }

            public ICameraProxy CamProxy
            {
                get
                {
                    PassDone.Wait();
                    return Proxy;
                }
            }
        }

        [Test]
        public void AContinuousMoveOfAnOfflineViewKeepsMovingItUntilItIsStopped()
        {
            var moves = new BlockingCollection<int>();
            using (var agent = new OfflineAgent(new Mock<ViewerCore.ISequence>().Object))
            {
                agent.DewarpingPositionChanged = state => moves.Add(state.PanSpeed);
                Assert.AreEqual(Error.OK, agent.SetContinuousPanTilt(0.5f, 0));
                for (var i = 0; i < 3; i++)
                {
                    Assert.IsTrue(moves.TryTake(out var speed, TimeSpan.FromSeconds(10)));
                    Assert.AreEqual(500, speed);
                }
                Assert.AreEqual(Error.OK, agent.SetContinuousPanTilt(0, 0));
                Assert.IsTrue(SpinWait.SpinUntil(() => moves.TryTake(out var speed) && speed == 0, TimeSpan.FromSeconds(10)));
            }
        }

        [Test]
        public void AnAbsolutePositionAskedWithAContinuousMoveInOnePassIsSentAsAsked()
        {
            var sent = new CountdownEvent(2);
            string panTilt = null, zoom = null;
            var proxy = new Mock<ICameraProxy>();
            proxy.Setup(p => p.ReqSetAbsolutePanTilt(30, It.IsAny<long>(), It.IsAny<long>(), It.IsAny<int>(), It.IsAny<int>()))
                .Callback<long, long, long, int, int>((id, priority, timeout, pan, tilt) => { panTilt = pan + " " + tilt; sent.Signal(); })
                .Returns(Error.OK);
            proxy.Setup(p => p.ReqSetAbsoluteZ(30, It.IsAny<long>(), It.IsAny<long>(), It.IsAny<int>()))
                .Callback<long, long, long, int>((id, priority, timeout, z) => { zoom = z.ToString(); sent.Signal(); })
                .Returns(Error.OK);
            proxy.Setup(p => p.ReqSetContinuousPTZ(30, It.IsAny<long>(), It.IsAny<long>(), It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()))
                .Returns(Error.OK);
            var camera = new Camera { Proxy = proxy.Object };
            camera.RequiredPTZState.AbsPan = 1000;
            camera.RequiredPTZState.AbsTilt = 2000;
            camera.RequiredPTZState.AbsZoom = 3000;
            camera.RequiredPTZState.PanSpeed = 500;

            Assert.IsTrue(new PTZEngine(camera).DoAnalogPTZ());
            camera.PassDone.Set();

            Assert.IsTrue(sent.Wait(TimeSpan.FromSeconds(10)));
            Assert.AreEqual("1000 2000", panTilt);
            Assert.AreEqual("3000", zoom);
        }
    }
}
