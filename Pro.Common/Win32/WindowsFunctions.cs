using System;
using System.Runtime.InteropServices;

namespace Pro.Common.Win32
{
	/// <summary>
	/// P/Invoke declarations of the user32, imm32 and shcore functions, with their Win32
	/// signatures.
	/// </summary>
	public static class WindowsFunctions
	{
		#region imm32

		/// <summary>
		/// Gets the input context of a window. Release it with <see cref="ImmReleaseContext"/>.
		/// </summary>
		[DllImport("imm32.dll")]
		public static extern IntPtr ImmGetContext(IntPtr hWnd);

		/// <summary>
		/// Releases an input context taken with <see cref="ImmGetContext"/>.
		/// </summary>
		[DllImport("imm32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

		/// <summary>
		/// Copies the composition or result string, as UTF-16, into <paramref name="lpBuf"/> and
		/// returns the number of bytes copied. With a null buffer and a length of 0 it returns the
		/// number of bytes needed.
		/// </summary>
		[DllImport("imm32.dll", CharSet = CharSet.Unicode, EntryPoint = "ImmGetCompositionStringW")]
		public static extern uint ImmGetCompositionString(IntPtr hIMC, GCS dwIndex, byte[] lpBuf, uint dwBufLen);

		/// <summary>
		/// Places the candidate window of an input context.
		/// </summary>
		[DllImport("imm32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ImmSetCandidateWindow(IntPtr hIMC, ref CANDIDATEFORM lpCandidate);

		#endregion

		#region user32

		/// <summary>
		/// Gives the keyboard focus to a window, or takes it away with IntPtr.Zero, and returns the
		/// window that had it.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr SetFocus(IntPtr hWnd);

		/// <summary>
		/// Runs the default processing of a window message.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "DefWindowProcW")]
		public static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Creates the system caret for a window.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int nHeight);

		/// <summary>
		/// Moves the system caret, in client coordinates.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetCaretPos(int X, int Y);

		/// <summary>
		/// Destroys the system caret.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DestroyCaret();

		/// <summary>
		/// Gets the monitor that holds a window.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr MonitorFromWindow(IntPtr hwnd, MONITOR dwFlags);

		#endregion

		#region shcore

		/// <summary>
		/// Gets the DPI of a monitor; returns an HRESULT.
		/// </summary>
		[DllImport("shcore.dll")]
		public static extern int GetDpiForMonitor(IntPtr hmonitor, MDT dpiType, out uint dpiX, out uint dpiY);

		#endregion
	}
}
