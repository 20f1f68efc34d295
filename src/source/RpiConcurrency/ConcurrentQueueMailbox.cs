/*
 * Runs a receive callback over queued messages on the thread pool, with at most one Run in flight
 * per mailbox. Post enqueues and calls Schedule, which queues Run only when it flips _status from
 * Idle to Busy. Run drains up to 100 messages, sets Idle, then reschedules itself if messages
 * remain.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace RpiConcurrency
{


    public class ConcurrentQueueMailbox
    {

        readonly Action<object> _receive;

        readonly ConcurrentQueue<object> _userMessages = new ConcurrentQueue<object>();

        /// <summary>
        /// Starts Busy, so posts made before Start only queue; Start sets Idle and schedules.
        /// </summary>
        int _status = MailboxStatus.Busy;

        public ConcurrentQueueMailbox(Action<object> receive)
        {
            _receive = receive;
        }

        void Run()
        {
            var remaining = 100;

            while (_userMessages.TryDequeue(out var message))
            {
                _receive(message);

                remaining--;
                if (remaining == 0) break; // Relinquish processing time,
                                           // schedule to run again if there is more work.
            }

            // Must precede the emptiness check: a Post that saw Busy skipped scheduling, and the
            // check below catches its message.
            Interlocked.Exchange(ref _status, MailboxStatus.Idle);

            // Reschedule in case if a message was added.
            if (!_userMessages.IsEmpty) Schedule();
        }

        public void Post(object message)
        {
            _userMessages.Enqueue(message);
            Schedule();
        }

        void Schedule()
        {
            // Only the caller that swaps Idle to Busy queues Run, so concurrent Posts never start
            // a second drain.
            if (Interlocked.Exchange(ref _status, MailboxStatus.Busy) == MailboxStatus.Idle)
                ThreadPool.UnsafeQueueUserWorkItem(_ => Run(), null);
        }

        internal void Start()
        {
            _status = MailboxStatus.Idle;
            Schedule();
        }

        internal static class MailboxStatus
        {
            public const int Idle = 0;
            public const int Busy = 1;
        }
    }



}
