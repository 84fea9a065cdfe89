/*
 * Runs a supplied callback on the first Dispose call, so a using block can trigger cleanup;
 * repeated Dispose calls do nothing.
 */
using System;

namespace BradaRio.Utilities
{
    class ActionDisposable : IDisposable
    {
        private readonly Action _action;

        private bool disposedValue;

        public ActionDisposable(Action action)
        {
            _action = action;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _action();
                }

                // Set only after the action returns, so if it throws, a later Dispose runs it
                // again.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
