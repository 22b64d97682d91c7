/*
 * Wraps an enumerator so that a caller-supplied controller gets true when the wrapper is built and
 * false when it is disposed, bracketing the whole enumeration; Current, MoveNext and Reset pass
 * straight through.
 */
using System;
using System.Collections;

namespace Melraria.Utils.Helpers
{
    public class ControlledEnumerator : IEnumerator, IDisposable
    {
        public delegate void Controller(bool bLock);

        Controller _ctrl;
        IEnumerator _protectee;

        public ControlledEnumerator(Controller ctrl, IEnumerator protectee)
        {
            _ctrl = ctrl;
            ctrl(true);
            _protectee = protectee;
        }

        #region IEnumerator Members

        public object Current
        {
            get { return _protectee.Current; }
        }

        public bool MoveNext()
        {
            return _protectee.MoveNext();
        }

        public void Reset()
        {
            _protectee.Reset();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Each call invokes the controller again, so Dispose must be called exactly once per
        /// wrapper to keep the true and false calls paired.
        /// </summary>
        public void Dispose()
        {
            _ctrl(false);
        }

        #endregion
    }
}
