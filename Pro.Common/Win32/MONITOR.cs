namespace Pro.Common.Win32
{
	/// <summary>
	/// What MonitorFromWindow returns when the window is on no monitor.
	/// </summary>
	public enum MONITOR : uint
	{
		/// <summary>The primary monitor.</summary>
		MONITOR_DEFAULTTOPRIMARY = 1,
	}
}
