/*
 * Checks that a mailbox given a delivery callback holds posted messages until Start, then passes
 * all 250 to the callback in posting order.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Xunit;

namespace RpiConcurrency.Tests
{
    public class ConcurrentQueueMailboxTests
    {
        [Fact]
        public void DeliversNothingBeforeStartThenEveryBatchInOrder()
        {
            var received = new ConcurrentQueue<object>();
            var mailbox = new ConcurrentQueueMailbox(received.Enqueue);

            for (var i = 0; i < 250; i++) mailbox.Post(i);
            // SpinUntil returns false only if the queue stays empty for the full second.
            Assert.False(SpinWait.SpinUntil(() => !received.IsEmpty, TimeSpan.FromSeconds(1)));

            mailbox.Start();
            SpinWait.SpinUntil(() => received.Count == 250, TimeSpan.FromSeconds(10));
            Assert.Equal(Enumerable.Range(0, 250).Cast<object>(), received);
        }
    }
}
