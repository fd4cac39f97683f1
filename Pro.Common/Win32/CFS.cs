namespace Pro.Common.Win32
{
	/// <summary>
	/// The styles of a <see cref="CANDIDATEFORM"/>.
	/// </summary>
	public enum CFS : uint
	{
		/// <summary>The candidate window's top-left corner is placed at the given point.</summary>
		CFS_CANDIDATEPOS = 0x40,
		/// <summary>The candidate window is kept away from the given rectangle.</summary>
		CFS_EXCLUDE = 0x80,
	}
}
