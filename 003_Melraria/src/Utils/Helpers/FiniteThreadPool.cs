/*
 * Runs queued callbacks on a fixed set of lowest-priority background threads that poll one shared
 * queue under a lock. Each worker takes at most one item per pass, runs it outside the lock with a
 * null argument, then sleeps 100 ms, so one thread handles at most about ten items a second.
 */
using System.Collections.Generic;
using System.Threading;

namespace Melraria.Utils.Helpers
{
    public class FiniteThreadPool
    {
        public delegate void ThreadExecutionContext(object o);
        
        private readonly Thread[] _pool;
        bool _bContinue = true;

        Queue<ThreadExecutionContext> _queue = new Queue<ThreadExecutionContext>();
        readonly object _synch = new object();

        /// <summary>
        /// All tNumber threads start at once and, as background threads, do not keep the process
        /// alive; a tNumber of 0 creates no workers.
        /// </summary>
        public FiniteThreadPool(int tNumber = 4)
        {
            _pool = new Thread[tNumber];

            for (int i = 0; i < tNumber; i++)
            {
                _pool[i] = new Thread(delegate()
                {
                    while (_bContinue)
                    {
                        ThreadExecutionContext ted = null;
                        lock (_synch)
                        {
                            if (_queue.Count > 0)
                            {
                                ted = _queue.Dequeue();
                            }
                        }
                        if (ted != null)
                        {
                            ted(null);
                        }

                        Thread.Sleep(100);
                    }
                });
                _pool[i].IsBackground = true;
                _pool[i].Priority = ThreadPriority.Lowest;
                _pool[i].Start();
            }
        }

        public void Enqueue(ThreadExecutionContext context)
        {
            lock (_synch)
            {
                // Because the check is Count <= 5, an item is accepted while 0 to 5 are waiting,
                // so at most six are queued; a seventh is dropped without error or notice.
                if (_queue.Count <= 5)
                {
                    _queue.Enqueue(context);
                }
            }
        }
    }
}
