namespace Pro.Common.Win32
{
	/// <summary>
	/// Window message identifiers.
	/// </summary>
	public enum WM : uint
	{
		/// <summary>Sent when a window is activated, before the input context is.</summary>
		WM_IME_SETCONTEXT = 0x281,
		/// <summary>Sent before the input method generates the composition string.</summary>
		WM_IME_STARTCOMPOSITION = 0x10D,
		/// <summary>Sent when the input method ends composition.</summary>
		WM_IME_ENDCOMPOSITION = 0x10E,
		/// <summary>Sent when the composition changes.</summary>
		WM_IME_COMPOSITION = 0x10F,
	}
}
