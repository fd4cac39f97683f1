using System;

namespace Pro.Common.Components
{
	/// <summary>
	/// A base for classes that release resources once, either through <see cref="Dispose"/> or,
	/// when that was never called, from the finalizer.
	/// </summary>
	public abstract class DisposableBase : IDisposable
	{
		private bool _isDisposed;

		/// <summary>
		/// Releases the resources of an instance that was never disposed.
		/// </summary>
		~DisposableBase()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the resources of this instance. Later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposeObjects)
		{
			if (_isDisposed)
				return;

			_isDisposed = true;
			OnDispose(disposeObjects);
		}

		/// <summary>
		/// Releases the resources of this instance; called once. <paramref name="disposeObjects"/>
		/// is true when called from <see cref="Dispose"/>, and false from the finalizer, where
		/// other managed objects must not be touched.
		/// </summary>
		protected abstract void OnDispose(bool disposeObjects);

		/// <summary>
		/// Throws <see cref="ObjectDisposedException"/> when this instance has been disposed.
		/// </summary>
		protected void EnsureValid()
		{
			if (_isDisposed)
				throw new ObjectDisposedException(GetType().Name);
		}
	}
}
