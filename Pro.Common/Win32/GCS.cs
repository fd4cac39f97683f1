namespace Pro.Common.Win32
{
	/// <summary>
	/// The strings that ImmGetCompositionString can read, also the flags of WM_IME_COMPOSITION's
	/// lParam.
	/// </summary>
	public enum GCS : uint
	{
		/// <summary>The current composition string.</summary>
		GCS_COMPSTR = 0x8,
		/// <summary>The result string of a finished composition.</summary>
		GCS_RESULTSTR = 0x800,
	}
}
