/*
 * InternalBase holds a native handle for a subclass and calls the subclass's Destroy on dispose.
 * SharedTypefaceLibrary exposes one TypefaceLibrary, created when that class is first used.
 */
using Pro.Common.Components;
using System;

namespace Pro.Text
{
    public abstract class InternalBase : DisposableBase
    {
        #region Internal Members

        #region Properties

        internal IntPtr Handle { get { return _handle; } }

        #endregion

        #region Methods

        internal InternalBase(IntPtr handle)
        {
            _handle = handle;
        }

        protected override void OnDispose(bool disposeObjects)
        {
            // A zero handle means there is nothing native to free, so Destroy is skipped.
            if (_handle != IntPtr.Zero)
            {
                Destroy();
            }
        }

        #endregion

        #endregion

        #region Private Members

        #region Methods

        protected abstract void Destroy();

        #endregion

        private IntPtr _handle;

        #endregion
    }

    public static class SharedTypefaceLibrary
    {
        public static TypefaceLibrary Library
        {
            get { return _library; }
        }

        private static TypefaceLibrary _library = new TypefaceLibrary();
    }
}
