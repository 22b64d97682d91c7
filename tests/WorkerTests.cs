/*
 * Tests the background worker types. It covers the SystemHelper singleton's register, suspend,
 * resume and terminate cycle, and SafeCall. It also checks ThreadWorker's idling and stopping,
 * FiniteThreadPool's queue limit and ControlledEnumerator's lock callback. Progress is awaited by
 * polling with WaitFor. Stillness is checked by sampling a counter, sleeping, and asserting that
 * it didn't move.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Melraria.Utils;
using Melraria.Utils.Helpers;
using Xunit;

namespace Melraria.Tests
{
    public class WorkerTests
    {
        /// <summary>
        /// Polls every 20 ms for up to 10 s, then asserts the condition once more so that a timeout
        /// fails the test.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void SystemHelperRunsWorkersUntilSuspendedOrTerminated()
        {
            int loops = 0, posts = 0;
            SystemHelper.Instance.Register(() => Interlocked.Increment(ref loops));
            // Returning true skips the 40 s idle wait between passes.
            SystemHelper.Instance.RegisterPostProcessor(() => Interlocked.Increment(ref posts) > 0);
            // At least two passes and two post-processor calls show that the loop repeats without
            // idling.
            WaitFor(() => loops >= 2 && posts >= 2);

            SystemHelper.Instance.Suspend();
            Thread.Sleep(500);
            // The first 500 ms lets a pass already running at Suspend finish; the counter must
            // then hold still for another 500 ms.
            var suspendedAt = loops;
            Thread.Sleep(500);
            Assert.Equal(suspendedAt, loops);

            SystemHelper.Instance.Resume();
            WaitFor(() => loops > suspendedAt);

            SystemHelper.Instance.Terminate();
            Thread.Sleep(200);
            // The same settle-then-check pattern as for Suspend shows that no pass runs after
            // Terminate.
            var terminatedAt = loops;
            Thread.Sleep(500);
            Assert.Equal(terminatedAt, loops);
        }

        [Fact]
        public void SafeCallSwallowsExceptions()
        {
            var called = false;
            // SafeCall returns normally even though the action threw; called proves the action
            // ran.
            SystemHelper.SafeCall(() => { called = true; throw new InvalidOperationException(); });
            Assert.True(called);
        }

        [Fact]
        public void ThreadWorkerIdlesAfterAFinishedPassAndStops()
        {
            int loops = 0;
            // A 60 s Timeout keeps the worker idle well past the 500 ms check, so exactly one pass
            // is seen.
            var worker = new ThreadWorker { Timeout = 60000 };
            worker.Loop += () => Interlocked.Increment(ref loops);
            var thread = new Thread(worker.DoWork);
            thread.Start();
            WaitFor(() => loops == 1);

            // No post-processor asked for another pass, so the worker idles for its timeout.
            Thread.Sleep(500);
            Assert.Equal(1, loops);

            worker.Stop();
            // Stop has to end the idle wait early: the thread must exit within 2 s, far before the
            // timeout.
            Assert.True(thread.Join(2000));
        }

        [Fact]
        public void StopDoesNotWaitForAWorkerSuspendedInAPass()
        {
            var inPass = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            var worker = new ThreadWorker();
            // The first callback signals inPass and then blocks on release, holding the worker
            // inside a pass.
            worker.Loop += () => { inPass.Set(); release.WaitOne(); };
            // A second callback gives the worker a point between callbacks at which the pending
            // suspend applies.
            worker.Loop += () => { };
            var thread = new Thread(worker.DoWork);
            thread.Start();
            Assert.True(inPass.WaitOne(5000));

            // The worker suspends before the second callback of the pass.
            worker.Suspend();
            release.Set();
            Thread.Sleep(300);

            // Stop runs on its own thread so that a blocking Stop shows up as a failed Join
            // instead of hanging the test.
            var stop = new Thread(worker.Stop);
            stop.Start();
            var stopped = stop.Join(2000);
            // Resumed before the asserts so the worker thread can still finish even if Stop
            // blocked.
            worker.Resume();
            Assert.True(stopped);
            Assert.True(thread.Join(2000));
        }

        [Fact]
        public void FiniteThreadPoolRunsQueuedWorkAndDropsBeyondSixWaiting()
        {
            // With a single thread, the first item occupies it, so the eight items queued next all
            // wait.
            var pool = new FiniteThreadPool(1);
            var started = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            int ran = 0;
            pool.Enqueue(o => { started.Set(); release.WaitOne(); });
            Assert.True(started.WaitOne(5000));

            for (var i = 0; i < 8; i++)
                pool.Enqueue(o => Interlocked.Increment(ref ran));
            release.Set();

            // Six of the eight waiting items run, and the other two are dropped.
            WaitFor(() => ran == 6);
            // Sleeping and checking again makes a late seventh or eighth run fail the test.
            Thread.Sleep(500);
            Assert.Equal(6, ran);
        }

        [Fact]
        public void ControlledEnumeratorHoldsTheLockUntilDisposed()
        {
            var calls = new List<bool>();
            var items = new List<object>();
            // The callback receives true when the enumerator is created and false when it is
            // disposed, so it marks the lock being taken and released.
            using (var enumerator = new ControlledEnumerator(calls.Add, new[] { 1, 2 }.GetEnumerator()))
            {
                Assert.Equal(new[] { true }, calls);
                while (enumerator.MoveNext())
                    items.Add(enumerator.Current);
            }

            Assert.Equal(new object[] { 1, 2 }, items);
            Assert.Equal(new[] { true, false }, calls);
        }
    }
}
