using System;
using System.Collections.Generic;
using System.Threading;

namespace ZMonitor.Core
{
    /// <summary>
    /// Bounded queue between the UI and a worker: Dequeue waits for an item, Enqueue on a full queue throws.
    /// </summary>
    public class BlockingQueue<T>
    {
        private readonly Queue<T> queue = new Queue<T>();
        private readonly int capacity;

        public BlockingQueue(int capacity)
        {
            this.capacity = capacity;
        }

        public void Enqueue(T item)
        {
            lock (queue)
            {
                if (queue.Count >= capacity)
                    throw new InvalidOperationException("Queue full");
                queue.Enqueue(item);
                Monitor.Pulse(queue);
            }
        }

        public T Dequeue()
        {
            lock (queue)
            {
                while (queue.Count == 0)
                    Monitor.Wait(queue);
                return queue.Dequeue();
            }
        }

        public void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }
    }

    /// <summary>
    /// One request for the gateway worker.
    /// </summary>
    public class ZBCommRequestParameter
    {
        public enum Op
        {
            READ,
            WRITE,
            KILL
        }

        public Op op;
        public byte slave_address;
        public DeviceRegister[] registers;
        public SendOrPostCallback callback;
        public string callback_message;
    }
}
