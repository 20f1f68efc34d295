/*
 * Starts ten actors, each fed by ten producers posting 100,000 integers after 500 ms, so each
 * actor gets a million messages; ReadLine keeps the process alive.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RpiConcurrency
{
    class Program
    {
        static void Main(string[] args)
        {
            ThreadPool.SetMinThreads(20, 20);

            for (var i = 0; i < 10; i++)
            {
                CreateActor();
            }
            Console.ReadLine();
        }

        private static void CreateActor()
        {
            var actor = new MyActor();
            var mailbox = new ConcurrentQueueMailbox(actor.Receive);

            for (var j = 0; j < 10; j++)
            {
                Produce(mailbox);
            }

            // Produce returns at its await, so Start runs before the delayed posts begin.
            mailbox.Start();
        }

        private static async void Produce(ConcurrentQueueMailbox mailbox)
        {
            Console.WriteLine("Starting producer..");
            await Task.Delay(500);

            for (var i = 0; i < 100000; i++)
            {
                mailbox.Post(i);
            }
        }
    }
}
