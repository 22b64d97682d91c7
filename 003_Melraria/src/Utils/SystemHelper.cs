using System;
using System.Linq;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace Melraria.Utils
{
  public class SystemHelper
  {
    public delegate void SafeCallFunction();

    /// <summary>
    /// 40000 ms idle between passes when no post-processor asks for another run.
    /// </summary>
    private readonly ThreadWorker _worker = new ThreadWorker {Timeout = 40000};

    private bool _bIsStarted = false;

    private static SystemHelper _instance = null;

    private static object _synch = new object();

    private SystemHelper()
    {
      // Created once per instance; a Thread cannot be started again after it ends.
      var thread = new System.Threading.Thread(_worker.DoWork);
      _worker.Thread = thread;
    }

    public static SystemHelper Instance
    {
      get
      {
        if (_instance == null)
        {
          lock (_synch)
          {
            if (_instance == null)
            {
              _instance = new SystemHelper();
            }
          }
        }

        return _instance;
      }
    }

    public void Register(ThreadWorker.Worker callback)
    {
      if (callback != null)
      {
        _worker.Loop += callback;
        RunThreadIfNeeded();
      }
    }

    public void RegisterPostProcessor(ThreadWorker.PostWorker callback)
    {
      if (callback != null)
      {
        _worker.PostProcessor += callback;
        RunThreadIfNeeded();
      }
    }

    private void RunThreadIfNeeded()
    {
      // Double-checked so that registrations racing on first use start the thread once only.
      if (_bIsStarted == false)
      {
        lock (_synch)
        {
          if (_bIsStarted == false)
          {
            _bIsStarted = true;
            _worker.Thread.Start();
          }
        }
      }
    }

    public void Suspend()
    {
      _worker.Suspend();
    }

    public void Resume()
    {
      _worker.Resume();
    }

    public void Terminate()
    {
      Console.WriteLine("Start Terminate:" + DateTime.Now.ToLongTimeString());

      _worker.Stop();
      // Abort also interrupts a callback that is running; Stop alone would wait for the pass to
      // finish.
      _worker.Thread.Abort();
      // Cleared, but later registrations would call Start on the same thread object, which cannot
      // be restarted.
      _bIsStarted = false;

      Console.WriteLine("End Terminate:" + DateTime.Now.ToLongTimeString());
    }

    public static void SafeCall(SafeCallFunction func)
    {
      try
      {
        func();
      }
      catch
      { }
    }

    public static string GetOSVersion()
    {
      try
      {
        string sp = System.Environment.OSVersion.ServicePack;

        var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");

        object osName = searcher.Get().OfType<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
        // Caption followed by the service pack text, with nothing between them.
        return osName != null ? osName + sp : "Unknown";
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message, ex);
      }

      return "Unknown";
    }
  }
}
