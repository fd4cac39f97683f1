using System.Runtime.InteropServices;

namespace Pro.Common.Win32
{
	/// <summary>
	/// The Win32 CANDIDATEFORM structure, the position of an input method's candidate window.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CANDIDATEFORM
	{
		/// <summary>The index of the candidate list, 0 to 3.</summary>
		public int dwIndex;

		/// <summary>How the position is used.</summary>
		public CFS dwStyle;

		/// <summary>The position, in client coordinates.</summary>
		public POINT ptCurrentPos;

		/// <summary>The area to keep clear, for <see cref="CFS.CFS_EXCLUDE"/>.</summary>
		public RECT rcArea;

		/// <summary>
		/// Creates the structure from its fields.
		/// </summary>
		public CANDIDATEFORM(int dwIndex, CFS dwStyle, POINT ptCurrentPos, RECT rcArea)
		{
			this.dwIndex = dwIndex;
			this.dwStyle = dwStyle;
			this.ptCurrentPos = ptCurrentPos;
			this.rcArea = rcArea;
		}
	}
}
