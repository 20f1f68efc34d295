/*
 * Counts messages, printing a dot every 10,000 and each one past a million, and Done at exactly
 * 1,000,000.
 */
using System;

namespace RpiConcurrency
{


    public class MyActor
    {
        private int _count;

        public void Receive(object message)
        {
            _count++;

            if (_count > 1000000 || _count % 10000 == 0)
                Console.Write(".");

            if (_count == 1000000)
                Console.WriteLine("Done");
        }
    }

}
