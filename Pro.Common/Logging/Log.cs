using System.Diagnostics;

namespace Pro.Common.Logging
{
	/// <summary>
	/// Writes log messages to <see cref="Trace"/>.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Logs a warning.
		/// </summary>
		public static void Warning(string message) => Trace.TraceWarning(message);

		/// <summary>
		/// Logs an error.
		/// </summary>
		public static void Error(string message) => Trace.TraceError(message);
	}
}
