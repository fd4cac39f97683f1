using System.Runtime.InteropServices;

namespace Pro.Text
{
    /// <summary>
    /// Common type for Platform Invoke declarations that match methods exposed by the PTW native code library.
    /// </summary>
    internal static class Config
    {
        /// <summary>
        /// Every P/Invoke declaration that uses these constants loads from this file name. The
        /// calling convention must match how the native library exports its functions.
        /// </summary>
        internal const string PTWDLL = "PTW.dll";
        internal const CallingConvention PTWCall = CallingConvention.Cdecl;
    }
}
