using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Melraria.Utils
{
  public class ThreadWorker
  {
    private bool _bContinue = true;
    private bool _bSuspend = false;

    /// <summary>
    /// Set only by Resume; with one worker thread each Set releases one wait.
    /// </summary>
    private AutoResetEvent _suspendEvent = new AutoResetEvent(false);

    /// <summary>
    /// In milliseconds; DoWork idles this long after a pass in which no post-processor returned
    /// true.
    /// </summary>
    private int _timeout = 1;

    private readonly HashSet<Worker> _loopSubscribers = new HashSet<Worker>();

    private readonly HashSet<PostWorker> _postprocessorSubscribers = new HashSet<PostWorker>();

    public ThreadWorker()
    {
      Thread = null;
    }

    #region Events

    public event Worker Loop
    {
      add
      {
        lock (_loopSubscribers)
        {
          _loopSubscribers.Add(value);
        }
      }

      remove
      {
        lock (_loopSubscribers)
        {
          _loopSubscribers.Remove(value);
        }
      }
    }

    public event PostWorker PostProcessor
    {
      add
      {
        lock (_postprocessorSubscribers)
        {
          _postprocessorSubscribers.Add(value);
        }
      }

      remove
      {
        lock (_postprocessorSubscribers)
        {
          _postprocessorSubscribers.Remove(value);
        }
      }
    }

    #endregion

    private void SuspendIfNeeded()
    {
      if (_bSuspend)
      {
        _suspendEvent.WaitOne();
      }
    }

    public void DoWork()
    {
      // Stop clears this flag; the loop ends only after the current pass or idle slice.
      while (_bContinue)
      {
        // check the event is signal from Main thread
        SuspendIfNeeded();

        bool wasFinished = true;
        try
        {
          // call all worker
          if (_loopSubscribers.Count > 0)
          {
            Worker[] workers;
            // Only the copy is taken under the lock, so Stop and Register don't wait for a pass
            // or a suspended worker.
            lock (_loopSubscribers)
            {
              workers = _loopSubscribers.ToArray();
            }
            foreach (var worker in workers)
            {
              // check the event is signal from Main thread
              SuspendIfNeeded();
              worker();
              // 100 ms pause after each callback, so a pass with n subscribers takes at least n
              // times 100 ms.
              Thread.Sleep(100);
            }
          }

          if (_postprocessorSubscribers.Count > 0)
          {
            PostWorker[] posts;
            lock (_postprocessorSubscribers)
            {
              posts = _postprocessorSubscribers.ToArray();
            }
            foreach (var post in posts)
            {
              // check the event is signal from Main thread
              SuspendIfNeeded();
              // A true result skips the idle wait, so the next pass starts at once.
              if (post())
                wasFinished = false;
              Thread.Sleep(100);
            }
          }
        }
        finally
        {
          if (wasFinished)
          {
            var wakeTime = DateTime.Now;
            // Sleeps in 100 ms slices so Stop is noticed within about 100 ms instead of after the
            // whole timeout.
            while (_bContinue && DateTime.Now - wakeTime < TimeSpan.FromMilliseconds(_timeout))
            {
              Thread.Sleep(100);
            }
          }
        }
      }
    }

    public void Stop()
    {
      _bContinue = false;
      lock (_loopSubscribers)
      {
        _loopSubscribers.Clear();
      }
      lock (_postprocessorSubscribers)
      {
        _postprocessorSubscribers.Clear();
      }
    }

    public void Suspend()
    {
      lock (_suspendEvent)
      {
        _bSuspend = true;
        // Drops a Resume that no wait took, so this Suspend pauses the worker.
        _suspendEvent.Reset();
      }
    }

    public void Resume()
    {
      lock (_suspendEvent)
      {
        _bSuspend = false;
        _suspendEvent.Set();
      }
    }

    public int Timeout
    {
      get { return _timeout; }

      // Zero or negative values become 1.
      set { _timeout = (value > 0) ? value : 1; }
    }

    public Thread Thread { get; set; }

    // Method that takes no parameters and returns void 
    public delegate void Worker();

    public delegate bool PostWorker();
  }
}
