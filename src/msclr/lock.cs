/*
 * Scoped lock used with `using`: takes the object's monitor when made and lets go of it on Dispose.
 */
using System;
using System.Threading;

namespace msclr
{
    class @lock : IDisposable
    {
        private readonly Object _object;

        public @lock(Object _object)
        {
            this._object = _object;
            Monitor.Enter(_object);
        }

        public void Dispose()
        {
            Monitor.Exit(_object);
        }
    }
}
