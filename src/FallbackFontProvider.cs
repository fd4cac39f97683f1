/*
 * Maps inclusive codepoint ranges to fonts and answers a native callback that asks which font
 * should render a codepoint, returning that font's handle. RegisterFont fills both lists,
 * OnFallbackFontRequested (exposed as ProviderCallback) searches the registrations in the order
 * they were added, and GetFont turns a returned handle back into its Font.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Pro.Text
{
    public unsafe class FallbackFontProvider
    {
        #region Nested Types

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr FallbackFontCallback(uint* codepoints, int length, int attemptCount);

        private class FontData
        {
            #region Constructors

            public FontData(uint rangeStart, uint rangeEnd, Font font)
            {
                RangeStart = rangeStart;
                RangeEnd = rangeEnd;
                Font = font;
            }

            #endregion Constructors

            #region Properties

            public uint RangeStart { get; }
            public uint RangeEnd { get; }
            public Font Font { get; }

            #endregion Properties
        }

        #endregion Nested Types

        #region Fields

        /// <summary>
        /// Each distinct font once, for handle lookups; _registeredFonts may list one font under
        /// several ranges.
        /// </summary>
        private readonly System.Collections.Generic.List<Font> _allFonts = new System.Collections.Generic.List<Font>();
        private readonly System.Collections.Generic.List<FontData> _registeredFonts = new System.Collections.Generic.List<FontData>();

        #endregion Fields

        #region Constructors

        public FallbackFontProvider()
        {
            // Keeping the delegate in a property gives native callers one instance that stays
            // reachable as long as this provider is.
            ProviderCallback = OnFallbackFontRequested;
        }

        #endregion Constructors

        #region Properties

        internal FallbackFontCallback ProviderCallback { get; }

        #endregion Properties

        #region Methods

        public void RegisterFont(uint rangeStart, uint rangeEnd, Font font)
        {
            if (!_allFonts.Contains(font))
            {
                _allFonts.Add(font);
            }

            _registeredFonts.Add(new FontData(rangeStart, rangeEnd, font));
        }

        private IntPtr OnFallbackFontRequested(uint* codepoints, int length, int attemptCount)
        {
            if (length <= 0)
            {
                return IntPtr.Zero;
            }

            var codepoint = *codepoints;
            // Only the first codepoint is checked, and attemptCount skips that many earlier
            // matches: with A registered for 0x0000–0xFFFF and then B for 0x4E00–0x9FFF, codepoint
            // 0x4E2D gives A on attempt 0, B on attempt 1 and IntPtr.Zero on attempt 2.
            var fontData = _registeredFonts.Where(d => codepoint >= d.RangeStart && codepoint <= d.RangeEnd)
                                       .Skip(attemptCount)
                                       .FirstOrDefault();

            return (fontData != null) ? fontData.Font.Handle : IntPtr.Zero;
        }

        /// <summary>
        /// First throws InvalidOperationException when no registered font has the handle.
        /// </summary>
        internal Font GetFont(IntPtr typefaceHandle) => _allFonts.First(f => f.Handle == typefaceHandle);

        #endregion Methods
    }
}
