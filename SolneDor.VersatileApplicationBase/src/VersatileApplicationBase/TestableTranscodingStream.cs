/*
 * Test subclass of TranscodingStream that makes channel state updates observable. Whenever
 * SetEntity runs, it signals StatePlayEvent if the transcoding state equals 4 and then passes the
 * current state to every subscriber of StatusEntityChanged. A test can block on the event or
 * subscribe to the callback.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.Transcoding;
using System.Threading;

namespace SolneDor.VersatileApplicationBase
{
    public class TestableTranscodingStream : TranscodingStream
    {
        public TestableTranscodingStream(TransCodingGatewayChannelSolneDorEntity transcodingChannel)
            : base(transcodingChannel)
        {
        
        }

        /// <summary>
        /// Backing delegate for StatusEntityChanged; it is null while no handler is subscribed.
        /// </summary>
        Action<long> ea;

        public event Action<long> StatusEntityChanged
        {
            add
            {
                // Atomically add it.
                System.Action<long> original;
                System.Action<long> updated;
                // Lock-free update: the combined delegate is built from a snapshot of ea and
                // stored only if ea still equals that snapshot; if another thread changed it
                // meanwhile, the loop retries with the newer value.
                do
                {
                    original = ea;
                    updated = (System.Action<long>)System.Delegate.Combine(original, value);
                } while (original !=
                  System.Threading.Interlocked.CompareExchange<System.Action<long>>(
                  ref ea, updated, original));
                
            }

            remove
            {
                // Atomically remove it.
                System.Action<long> original;
                System.Action<long> updated;
                // Same retry loop as add; Delegate.Remove yields null once the last handler is
                // gone, so ea returns to null.
                do
                {
                    original = ea;
                    updated = (System.Action<long>)System.Delegate.Remove(original, value);
                } while (original !=
                  System.Threading.Interlocked.CompareExchange<System.Action<long>>(
                  ref ea, updated, original));
            }
        }  

        /// <summary>
        /// An AutoResetEvent releases one waiting thread per Set and then resets itself, so each
        /// wait needs a fresh state-4 update.
        /// </summary>
        public AutoResetEvent StatePlayEvent = new AutoResetEvent(false);

        protected override void SetEntity()
        {
            if (TransCodingGatewayChannelData.TranscodingState == 4)
            {
                StatePlayEvent.Set();
            }

            // With no subscribers the callback step is skipped, and only the signal above can take
            // effect.
            if (ea != null)
            {
                var transState = TransCodingGatewayChannelData.TranscodingState;

                ea(transState);
            }
            
        }

 

    }
}
