/*
 * Wraps one face of a font file as a native typeface handle from PTW.dll; the handle is held by
 * the InternalBase base class and released in the Destroy override. The constructor creates the
 * handle and asks the native side whether the face is valid. Only for a valid face does it read
 * metrics, names and design data and create the glyph cache. Line height is scaled from design
 * units through GetScalar, which is size divided by UnitsPerEM. Glyph requests go either directly
 * by glyph index or through a native character-to-index lookup, and both are served from the
 * GlyphCache. Equality is by file name and face index, not by handle.
 */
using Pro.Common.Collections;
using Pro.Common.Mathematics;
using Pro.Common.Utility;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Pro.Text
{
    public class Font : InternalBase, IEquatable<Font>
    {
        private const string ImportPrefix = "Typeface_";

        #region PTW
        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "CreateTypeface", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateTypeface(IntPtr library, [MarshalAs(UnmanagedType.LPWStr)] string fontFilename, int faceIndex, uint languageID);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "DestroyTypeface", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyTypeface(IntPtr handle);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetIsValid", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool GetIsValid(IntPtr handle);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "LoadGlyphFromIndex", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr LoadGlyphFromIndex(IntPtr handle, uint glyphIndex);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetGlyphIndexByCharacter", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint GetGlyphIndexByCharacter(IntPtr handle, ushort characterCode);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetLineHeight", CallingConvention = CallingConvention.Cdecl)]
        private static extern double GetLineHeight(IntPtr handle);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetFaceCount", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetFaceCount(IntPtr handle);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetNames", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetNames(IntPtr handle, out IntPtr systemFamilyName, out IntPtr systemFaceName, out IntPtr displayFamilyName, out IntPtr displayFaceName, out IntPtr fullName, out IntPtr psName);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetUnitsPerEM", CallingConvention = CallingConvention.Cdecl)]
        private static extern ushort GetUnitsPerEM(IntPtr handle);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetScriptDimensions", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetScriptDimensions(IntPtr handle, out short subscriptXOffset, out short subscriptYOffset, out short subscriptXSize, out short subscriptYSize, out short superscriptXOffset, out short superscriptYOffset, out short superscriptXSize, out short superscriptYSize);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetStrikethroughInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetStrikethroughInfo(IntPtr handle, out short strikethroughPosition, out short strikethroughSize);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetUnderlineInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetUnderlineInfo(IntPtr handle, out short underlinePosition, out short underlineSize);

        [DllImport("PTW.dll", EntryPoint = ImportPrefix + "GetDesignInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetDesignInfo(IntPtr handle, out ushort faceWeight, out ushort faceStretch, out bool isItalic);
        #endregion

        /// <summary>
        /// _fontFilename and _faceIndex together identify the face for Equals and GetHashCode.
        /// </summary>
        private string _fontFilename;

        private int _faceIndex;

        /// <summary>
        /// Null when the face is invalid, because the constructor returns before creating it.
        /// </summary>
        private GlyphCache _glyphCache;

        /// <summary>
        /// Gets a value indicating whether the font is valid.
        /// </summary>
        public bool IsValidFont { get; }

        /// <summary>
        /// Gets the number of faces in the font.
        /// </summary>
        internal int FaceCount
        {
            // Queried from the native handle on each read rather than cached.
            get
            {
                EnsureValid();

                return GetFaceCount(Handle);
            }
        }

        /// <summary>
        /// Gets the font information.
        /// </summary>
        public FontInfo Info { get; }

        /// <summary>
        /// Gets the number of units per EM.
        /// </summary>
        internal ushort UnitsPerEM { get; }

        internal ScriptDimensionInfo ScriptInfo { get; }

        internal double StrikethroughOffset { get; }

        internal double StrikethroughThickness { get; }

        internal double UnderlineOffset { get; }

        internal double UnderlineThickness { get; }

        /// <summary>
        /// Construction does not fail for a bad face, so callers must check IsValidFont. For an
        /// invalid face, Info stays null, UnitsPerEM stays 0 and the glyph cache is never created.
        /// </summary>
        internal Font(TypefaceLibrary library, string fontFilename, int faceIndex, uint languageID)
            : base(CreateTypeface(library.Handle, fontFilename, faceIndex, languageID))
        {
            _fontFilename = fontFilename;

            _faceIndex = faceIndex;

            IsValidFont = GetIsValid(Handle);

            if (!IsValidFont)
                return;

            _glyphCache = new GlyphCache(this);

            // This must be read before GetFontScriptDimensions, which divides by it.
            UnitsPerEM = GetUnitsPerEM(Handle);

            ScriptInfo = GetFontScriptDimensions();

            Info = GetFontInfo();

            GetStrikethroughInfo(Handle, out var strikethroughPosition, out var strikethroughWidth);

            // The position is negated and half the thickness is added: position 300 and thickness
            // 50 give -300 + 25 = -275. Both values are shorts, so the halving is integer division
            // and drops the remainder for odd thicknesses.
            StrikethroughOffset = -strikethroughPosition + strikethroughWidth / 2;

            StrikethroughThickness = strikethroughWidth;

            GetUnderlineInfo(Handle, out var underlinePosition, out var underlineWidth);

            // Only the position is negated; the thickness is kept as read.
            UnderlineOffset = -underlinePosition;

            UnderlineThickness = underlineWidth;
        }

        private ScriptDimensionInfo GetFontScriptDimensions()
        {
            GetScriptDimensions(Handle, out var subscriptXOffset, out var subscriptYOffset, out var subscriptXSize, out var subscriptYSize, out var superscriptXOffset, out var superscriptYOffset, out var superscriptXSize, out var superscriptYSize);

            // X and Y offsets stay in design units, while sizes become fractions of the em: a
            // 1331-unit subscript size in a 2048-unit em gives 0.65. Only the superscript Y offset
            // is negated.
            return new ScriptDimensionInfo(subscriptXOffset, subscriptYOffset, subscriptXSize / (double)UnitsPerEM, subscriptYSize / (double)UnitsPerEM, superscriptXOffset, -superscriptYOffset, superscriptXSize / (double)UnitsPerEM, superscriptYSize / (double)UnitsPerEM);
        }

        private FontInfo GetFontInfo()
        {
            GetNames(Handle, out var systemFamilyName, out var systemFaceName, out var displayFamilyName, out var displayFaceName, out var fullName, out var psName);

            GetDesignInfo(Handle, out var faceWeight, out var faceStretch, out var isItalic);

            // Out-of-range OpenType values fall back to normal: a weight of 0 becomes 400, and a
            // stretch outside 1..9 becomes 5.
            if (!faceWeight.IsInRangeInclusive((ushort)1, (ushort)999))
                faceWeight = (ushort)FontWeights.Normal.ToOpenTypeWeight();

            if (!faceStretch.IsInRangeInclusive((ushort)1, (ushort)9))
                faceStretch = (ushort)FontStretches.Normal.ToOpenTypeStretch();

            // Each native pointer is read as a null-terminated UTF-16 string; a zero pointer gives
            // null.
            return new FontInfo(Marshal.PtrToStringUni(systemFamilyName), Marshal.PtrToStringUni(systemFaceName), Marshal.PtrToStringUni(displayFamilyName), Marshal.PtrToStringUni(displayFaceName), Marshal.PtrToStringUni(fullName), Marshal.PtrToStringUni(psName), FontWeight.FromOpenTypeWeight(faceWeight), FontStretch.FromOpenTypeStretch(faceStretch), isItalic);
        }

        protected override void Destroy()
        {
            DestroyTypeface(Handle);
        }

        internal GlyphInfo LoadGlyphFromIndex(uint glyphIndex)
        {
            EnsureValid();

            return new GlyphInfo(LoadGlyphFromIndex(Handle, glyphIndex));
        }

        /// <summary>
        /// Converts design units to the requested size: size 12 with 2048 units per em gives
        /// 12/2048, about 0.00586 per unit.
        /// </summary>
        internal double GetScalar(double characterSize)
        {
            return characterSize / UnitsPerEM;
        }

        internal double GetLineHeight(double characterSize)
        {
            EnsureValid();

            // The native line height is in design units: 2355 units at size 12 with 2048 units per
            // em gives about 13.8.
            return GetLineHeight(Handle) * GetScalar(characterSize);
        }

        internal Glyph GetGlyph(uint glyphIndex)
        {
            // Skips EnsureValid and the native lookup; glyphIndex goes straight to the cache.
            return _glyphCache.Get(glyphIndex);
        }

        internal Glyph GetGlyph(char character)
        {
            // Encoding.Unicode is little-endian UTF-16, so the low byte comes first and the
            // rebuilt value equals the char's code unit: 'A' gives 0x41, 0x00 and then 0x0041. A
            // lone surrogate is replaced by U+FFFD through the encoder's default fallback.
            var bytes = System.Text.Encoding.Unicode.GetBytes(new[] { character });

            if (bytes.Length != 2)
                throw new Exception("Failed to convert the character to Utf-16");

            // The cast to ushort selects the character-code overload; a uint argument would be
            // treated as a glyph index instead.
            return GetGlyph((ushort)(bytes[0] | (bytes[1] << 8)));
        }

        internal Glyph GetGlyph(ushort characterCode)
        {
            EnsureValid();

            // The native lookup turns the character code into a glyph index, which then keys the
            // cache.
            return _glyphCache.Get(GetGlyphIndexByCharacter(Handle, characterCode));
        }

        public override bool Equals(object obj)
        {
            return obj is Font && Equals((Font)obj);
        }

        /// <summary>
        /// String == is ordinal, so paths differing only in letter case count as different fonts.
        /// </summary>
        public bool Equals(Font other)
        {
            return _fontFilename == other._fontFilename && _faceIndex == other._faceIndex;
        }

        /// <summary>
        /// Built from the same two fields as Equals, so equal fonts hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GenerateHashCode(_fontFilename, _faceIndex);
        }


        public static bool operator ==(Font lhs, Font rhs)
        {
            return lhs.NullableEquals(rhs);
        }

        public static bool operator !=(Font lhs, Font rhs)
        {
            return !lhs.NullableEquals(rhs);
        }
    }
}
