using System.Collections.Generic;
using System.Threading;
using Zalvazo.Internet;

namespace Zalvazo.Singletons
{
    /// <summary>
    /// One worker thread that looks up queued URLs (title and icon, see Url) one at a time and
    /// reports each result to its requester, on the worker thread.
    /// </summary>
    internal sealed class AsyncInfoRequest
    {
        private static readonly AsyncInfoRequest s_instance = new AsyncInfoRequest();
        private readonly Queue<UrlInfoRequest> m_queue = new Queue<UrlInfoRequest>();
        private Thread m_worker;

        public static AsyncInfoRequest Instance { get { return s_instance; } }

        public void AddToWorkerQueue(UrlInfoRequest request)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(request);
                if (m_worker == null)
                {
                    m_worker = new Thread(Work);
                    m_worker.IsBackground = true;
                    m_worker.Start();
                }
                Monitor.Pulse(m_queue);
            }
        }

        /// <summary>Drops the requests not yet started.</summary>
        public void ClearWorkerQueue()
        {
            lock (m_queue)
            {
                m_queue.Clear();
            }
        }

        private void Work()
        {
            while (true)
            {
                UrlInfoRequest request;
                lock (m_queue)
                {
                    while (m_queue.Count == 0)
                    {
                        Monitor.Wait(m_queue);
                    }
                    request = m_queue.Dequeue();
                }

                request.info = new Zalvazo.Internet.Url(request.url);
                if (request.reportInfoTo != null)
                {
                    request.reportInfoTo(request.info);
                }
            }
        }
    }
}

// Imported by Internet.cs; holds nothing of its own.
namespace Zalvazo.Common
{
}
