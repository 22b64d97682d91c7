using System;

namespace Melraria.Filtering
{
  public class EventArgs<T> : EventArgs
  {
    public EventArgs(T value)
    {
      // Value stays settable after construction.
      Value = value;
    }

    public T Value { get; set; }
  }
}
