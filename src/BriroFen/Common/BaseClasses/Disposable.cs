using System;



namespace BriroFen.Common.BaseClasses
{
    /// <summary>
    /// The base Dispose(bool) only records disposal. The flag makes a second call return at once.
    /// </summary>
    public class Disposable : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Protected virtual dispose method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
        }

        /// <summary>
        /// Dispose, to be used if you need to dispose the class instance.
        /// If not, please use the using paradigm
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is skipped, so Dispose(false) runs only when
            // Dispose was never called.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer used in case the dispose method was not called.
        /// </summary>
        ~Disposable()
        {
            Dispose(false);
        }
    }
}
