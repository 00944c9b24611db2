using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Xunit;

// The program's configuration, language and monitor settings are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZMonitor.Tests
{
    /// <summary>
    /// Stands in for the UI thread: the gateway worker posts its callbacks here and the test runs them.
    /// </summary>
    public class QueueContext : SynchronizationContext
    {
        private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

        public readonly List<string> Messages = new List<string>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        /// <summary>The callback handed to the program: records each message.</summary>
        public void Callback(object state)
        {
            Messages.Add(state as string);
        }

        /// <summary>Runs the posted callbacks until a recorded message starts with prefix; returns it.</summary>
        public string RunUntil(string prefix, int timeout_ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout_ms);
            while (true)
            {
                string found = Messages.Find(m => m != null && m.StartsWith(prefix));
                if (found != null)
                {
                    Messages.Remove(found);
                    return found;
                }
                KeyValuePair<SendOrPostCallback, object> item;
                if (!queue.TryTake(out item, end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero))
                    throw new TimeoutException("no " + prefix + " in: " + string.Join(" | ", Messages));
                item.Key(item.Value);
            }
        }

        public static QueueContext Install()
        {
            QueueContext ctx = new QueueContext();
            SetSynchronizationContext(ctx);
            return ctx;
        }
    }
}
