/*
 * Shapes a string through the native PTW library and serves the result one entry at a time.
 * Construction or SetText hands codepoints, a font and the fallback callback to native code.
 * GetCharInfo then reads an entry, picks its font, gets sizing data from the caller, and caches
 * the built ShapedCharacter until the next SetText.
 */
using Pro.Common.Mathematics;
using Pro.Common.Strings;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Pro.Text
{
	internal class ShapedTextRun : InternalBase
	{
		#region Constants
		const string ImportPrefix = "TextRun_";
		#endregion

		#region Imports
		[DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(CreateTextRun), CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr CreateTextRun(IntPtr typeface, FallbackFontProvider.FallbackFontCallback fallbackTypefaceProvider,
			[MarshalAs(UnmanagedType.LPArray)] uint[] codepoints, int length, TextFeature features);
		[DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(DestroyTextRun), CallingConvention = CallingConvention.Cdecl)]
		static extern void DestroyTextRun(IntPtr handle);

		[DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(SetText), CallingConvention = CallingConvention.Cdecl)]
		static extern void SetText(IntPtr handle, IntPtr typeface, FallbackFontProvider.FallbackFontCallback fallbackTypefaceProvider,
			[MarshalAs(UnmanagedType.LPArray)] uint[] codepoints, int length, TextFeature features);
		[DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(GetLength), CallingConvention = CallingConvention.Cdecl)]
		static extern int GetLength(IntPtr handle);
		[DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(GetCharInfo), CallingConvention = CallingConvention.Cdecl)]
		static extern void GetCharInfo(IntPtr handle, int index,
			ref uint glyphIndex, ref uint cluster, ref double xAdvance, ref double yAdvance, ref double xOffset, ref double yOffset,
			ref bool didFallback, out IntPtr typefaceHandle);
		#endregion

		#region Fields
		/// <summary>
		/// Lazy cache of built characters, one slot per native entry; null until the first
		/// GetCharInfo call and again after SetText.
		/// </summary>
		ShapedCharacter[] _shapedCharacters;
		#endregion

		#region Properties
		public Font Font { get; private set; }
		public FallbackFontProvider FallbackFontProvider { get; private set; }
		public string Text { get; private set; }
		public uint[] Codepoints { get; private set; }

		/// <summary>
		/// Asked of the native run on every read rather than stored, so it reflects the latest
		/// SetText.
		/// </summary>
		public int Length
		{
			get
			{
				EnsureValid();
				return GetLength(Handle);
			}
		}
		#endregion 

		#region Lifetime Management
		/// <summary>
		/// Chaining lets the codepoint array be built once and used both for the native call and
		/// for Codepoints.
		/// </summary>
		public ShapedTextRun(Font font, FallbackFontProvider fallbackFontProvider, string text, TextFeature features)
			: this(font, fallbackFontProvider, text, text.ToCodepoints().ToArray(), features) { }
		private ShapedTextRun(Font font, FallbackFontProvider fallbackFontProvider, string text, uint[] codepoints, TextFeature features)
			: base(CreateTextRun(font.Handle, fallbackFontProvider.ProviderCallback, codepoints, codepoints.Length, features))
		{
			Font = font;
			FallbackFontProvider = fallbackFontProvider;
			Text = text;
			Codepoints = codepoints;
		}

		protected override void Destroy() => DestroyTextRun(Handle);
		#endregion

		#region Methods
		/// <summary>
		/// Gets information about the character(s) at the given index
		/// </summary>
		/// <param name="index">The index of the characters whose information should be fetched (starts at 0)</param>
		/// <returns>The information about the requested Character</returns>
		public ShapedCharacter GetCharInfo(int index, CharacterDataCallback characterDataCallback)
		{
			EnsureValid();

			// A miss shows up as the default value, whether no cache array exists yet or the slot
			// was never filled.
			var character = _shapedCharacters?[index];
			if (character == default)
			{
				uint glyphIndex = 0, cluster = 0;
				double xAdvance = 0, yAdvance = 0, xOffset = 0, yOffset = 0;
				bool didFallback = false;
				GetCharInfo(Handle, index,
					ref glyphIndex, ref cluster, ref xAdvance, ref yAdvance, ref xOffset, ref yOffset,
					ref didFallback, out IntPtr fallbackFontHandle);

				// When the native shaper reports fallback, the returned typeface handle is mapped
				// back to a Font through the provider; otherwise the run's own font is used.
				var font = didFallback ? FallbackFontProvider.GetFont(fallbackFontHandle) : Font;
				// The caller turns the cluster and chosen font into sizing data; the font then
				// turns size and script level into scalars.
				characterDataCallback((int)cluster, font,
					out var indexOffset, out var characterSize, out var scriptLevel, out var lineHeight);

				character = new ShapedCharacter(
					glyphIndex, cluster, indexOffset,
					new Vector2<double>(xAdvance, yAdvance),
					new Vector2<double>(xOffset, yOffset),
					lineHeight,
					font, font.GetScalar(characterSize), font.ScriptInfo.GetSizeScalar(scriptLevel));

				// The array is sized from Length at first use, so later calls index into the same
				// array until SetText clears it.
				if (_shapedCharacters == null)
					_shapedCharacters = new ShapedCharacter[Length];
				_shapedCharacters[index] = character;
			}
			return character;
		}

		public void SetText(Font font, FallbackFontProvider fallbackFontProvider, string text, uint[] codepoints, TextFeature features)
		{
			EnsureValid();

			SetText(Handle, font.Handle, fallbackFontProvider.ProviderCallback, codepoints, codepoints.Length, features);

			Font = font;
			FallbackFontProvider = fallbackFontProvider;
			Text = text;
			Codepoints = codepoints;
			// Old entries describe the previous text and may not match its length, so the cache is
			// rebuilt lazily.
			_shapedCharacters = null;
		}
		#endregion

		#region Delegates

		public delegate void CharacterDataCallback(int cluster,
			Font font,
			out int indexOffset, out double characterSize, out int scriptLevel, out double lineHeight);

		#endregion
	}
}
