/*
 * Generic counterpart of ControlledEnumerator: the controller gets true on construction and false
 * on Dispose, and both Current properties, MoveNext and Reset forward to the wrapped
 * IEnumerator<T>. Because IEnumerator<T> is IDisposable, a foreach over a collection that returns
 * this wrapper calls Dispose when the loop ends, even by break or exception.
 */
using System.Collections;
using System.Collections.Generic;

namespace Melraria.Utils.Helpers
{
    internal class ControlledEnumeratorGenerecs<T> : IEnumerator<T>
    {
        public delegate void Controller(bool bLock);

        Controller _ctrl;
        IEnumerator<T> _protectee;

        public ControlledEnumeratorGenerecs(Controller ctrl, IEnumerator<T> protectee)
        {
            _ctrl = ctrl;
            ctrl(true);
            _protectee = protectee;
        }

        #region IEnumerator<T> Members

        public T Current
        {
            get { return _protectee.Current; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the controller is released here; the wrapped enumerator's own Dispose is not
        /// called.
        /// </summary>
        public void Dispose()
        {
            _ctrl(false);
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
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
    }
}
