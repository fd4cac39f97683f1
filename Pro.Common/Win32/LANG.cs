namespace Pro.Common.Win32
{
	/// <summary>
	/// Primary language identifiers, the low 10 bits of a language id.
	/// </summary>
	public enum LANG
	{
		/// <summary>Chinese.</summary>
		LANG_CHINESE = 0x04,
		/// <summary>Japanese.</summary>
		LANG_JAPANESE = 0x11,
		/// <summary>Korean.</summary>
		LANG_KOREAN = 0x12,
	}
}
