namespace Pro.Common.Win32
{
	/// <summary>
	/// The kinds of DPI that GetDpiForMonitor reads (MONITOR_DPI_TYPE).
	/// </summary>
	public enum MDT
	{
		/// <summary>The DPI that takes the user's scale setting into account.</summary>
		MDT_EFFECTIVE_DPI = 0,
	}
}
