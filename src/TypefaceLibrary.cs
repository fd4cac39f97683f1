using Pro.Common.Collections;
using Pro.Common.Logging;
using Pro.Common.Mathematics;
using Pro.Common.Strings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pro.Text
{
	/// <summary>
	/// Owns the native typeface library handle, the installed font list and the per-script fallback
	/// fonts used during shaping.
	/// </summary>
	public class TypefaceLibrary : InternalBase
	{
		#region Constants
		const string ImportPrefix = "TypefaceLibrary_";
		const string FallbackFontPath = "fonts/Unifont/unifont-10.0.04.ttf";
		#endregion

		#region Fields
		/// <summary>
		/// Memo of inexact lookups, keyed by the requested FontInfo; guarded by locking the map
		/// itself.
		/// </summary>
		readonly Dictionary<FontInfo, Font> _fuzzyFontMap = new Dictionary<FontInfo, Font>();

		readonly Font _fallbackFont;

		/// <summary>
		/// Scripts listed with the PostScript name of a font to register for their code point
		/// ranges; entries whose font is not installed are skipped.
		/// </summary>
		static readonly (string PSName, (uint Start, uint End)[] Ranges)[] FallbackFontTable = new[]
		{
			// Misc European Text
			("ArialMT", new (uint, uint)[]
			{
				(0x0000, 0x007F), // Basic Latin
				(0x0080, 0x00FF), // Latin-1 Supplement
				(0x0100, 0x017F), // Latin Extended-A
				(0x0180, 0x024F), // Latin Extended-B
			}),
			// Misc Mid-Eastern Text
			("ArialMT", new (uint, uint)[]
			{
				(0x600, 0x6FF),   // Arabic
				(0x750, 0x77F),   // Arabic Supplement
				(0x8a0, 0x8ff),   // Arabic Extended-A
				(0xFB50, 0xFDFF), // Arabic Presentation Forms-A
				(0xFE70, 0xFEFF), // Arabic Presentation Forms-B
			}),
			// Hebrew
			("ArialMT", new (uint, uint)[]
			{
				(0x0590, 0x05FF), // Hebrew
			}),
			// Greek ArialMT
			("ArialMT", new (uint, uint)[]
			{
				(0x0370, 0x03ff), // Greek and Coptic
				(0x1f00, 0x1fff), // Greek Extended
			}),
			// Misc Asian Ideograms
			("MicrosoftYaHei", new (uint, uint)[]
			{
				(0x4E00, 0x9FAF), // CJK Unified Ideographs
			}),
			("MalgunGothic", new (uint, uint)[]
			{
				(0x3400, 0x4DBF), // CJK Unified Ideographs Extension A
				(0x4E00, 0x9FFF), // CJK Unified Ideographs
			}),
			("MalgunGothic", new (uint, uint)[]
			{
				(0x1100, 0x11FF), // Hangul Jamo
				(0x3130, 0x318F), // Hangul Compatibility Jamo
				(0xA960, 0xA97F), // Hangul Jamo Extended-A
				(0xAC00, 0xD7AF), // Hangul Syllables
				(0xD7B0, 0xD7FF), // Hangul Jamo Extended-B
			}),
			("MalgunGothic", new (uint, uint)[]
			{
				(0x3040, 0x309F), // Hiragana
				(0x30A0, 0x30FF), // Katakana
			}),
			("ArialMT", new (uint, uint)[]
			{
				(0x0400, 0x04FF), // Cyrillic
				(0x0500, 0x0F2F), // misc stuff + Cyrillic extensions + misc stuff again
			}),
			// Devanagari/Devanagari Extended
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0900, 0x097F), // Devanagari
				(0xA8E0, 0xA8FF), // Devanagari Extended
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0980, 0x09FF), // Bengali (Assamese)
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0A00, 0x0A7F), // Gurmukhi
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0A80, 0x0AFF), // Gujarati
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0B00, 0x0B7F), // Oriya
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0B80, 0x0BFF), // Tamil
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0C00, 0x0C7F), // Telugu
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0C80, 0x0CFF), // Kannada
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0D00, 0x0D7F), // Malayalam
			}),
			("NirmalaUI", new (uint, uint)[]
			{
				(0x0D80, 0x0DFF), // Sinhala
			}),
			("Tahoma", new (uint, uint)[]
			{
				(0x0E00, 0x0E7F), // Thai
			}),
			("Ebrima", new (uint, uint)[]
			{
				(0x1200, 0x137F), // Ethiopic
				(0x1380, 0x139F), // Ethiopic Supplement
				(0x2D80, 0x2DDF), // Ethiopic Extended
				(0xAB00, 0xAB2F), // Ethiopic Extended-A
			}),
			("Ebrima", new (uint, uint)[]
			{
				(0x2D30, 0x2D7F), // Tifinagh
			}),
			("Ebrima", new (uint, uint)[]
			{
				(0xA500, 0xA63F), // Vai
			}),
		};
		#endregion

		#region Imports
		[System.Runtime.InteropServices.DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(CreateTypefaceLibrary), CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		static extern IntPtr CreateTypefaceLibrary();
		[System.Runtime.InteropServices.DllImport("PTW.dll", EntryPoint = ImportPrefix + nameof(DestroyTypefaceLibrary), CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		static extern void DestroyTypefaceLibrary(IntPtr handle);
		#endregion

		#region Properties
		public AvailableTypefaces AvailableTypefaces { get; }

		internal Font FallbackFont => _fallbackFont;

		internal FallbackFontProvider FallbackFontProvider { get; } = new FallbackFontProvider();
		#endregion

		public TypefaceLibrary()
			: base(CreateTypefaceLibrary())
		{
			// Registers a range only when an installed font has exactly this PostScript name.
			void register(uint start, uint end, string psName)
			{
				if (AvailableTypefaces.AllFonts.FirstOrDefault(l => l.Info.PSName == psName) is Font f)
					FallbackFontProvider.RegisterFont(start, end, f);
			}

			// Must exist before the provider is filled, because the catch-all registration below
			// uses it.
			_fallbackFont = new Font(this, FallbackFontPath, 0, (uint)CultureInfo.CurrentUICulture.LCID);

			AvailableTypefaces = new AvailableTypefaces(this);

			// Registered in table order, so where ranges overlap, such as 0x4E00-0x9FAF under both
			// MicrosoftYaHei and MalgunGothic, the earlier entry comes first.
			foreach (var (psName, ranges) in FallbackFontTable)
				foreach (var (start, end) in ranges)
					register(start, end, psName);

			// Catch-all over the whole uint range, registered last so the specific script ranges
			// above come before it.
			FallbackFontProvider.RegisterFont(0, 0xFFFFFFFFu, FallbackFont);
		}

		protected override void Destroy() => DestroyTypefaceLibrary(Handle);

		/// <summary>
		/// Find the best Typeface for the given FontInfo
		/// </summary>
		/// <param name="fontInfo">A FontInfo that describes the Typeface</param>
		/// <returns>The best matching Typeface or default (if no suitible match is found)</returns>
		public Font FindFont(FontInfo fontInfo)
		{
			// Fonts sharing at least one non-blank selected name with the request, compared
			// case-insensitively.
			Font[] getPossibleMatches(Func<FontInfo, IEnumerable<string>> nameSelector)
			{
				IEnumerable<string> selectNames(FontInfo info) => nameSelector(info).Where(n => !string.IsNullOrWhiteSpace(n));
				var names = selectNames(fontInfo).ToArray();
				return AvailableTypefaces.AllFonts
					.Where(f => selectNames(f.Info).Intersect(names, StringComparer.OrdinalIgnoreCase).Any()).ToArray();
			}

			// Fast path to the right Typeface
			if (AvailableTypefaces.GetFont(fontInfo) is Font font)
				return font;

			lock (_fuzzyFontMap)
			{
				// Try to find a "good" match

				// We've run into cases where Helvetica posscript names have probably been
				// mangled by misguided font packagers. We deal with this on Windows by
				// replacing a Helvetica system family name with Arial. Other platforms may
				// require a different behavior.
				if (_fuzzyFontMap.TryGetValue(fontInfo, out font))
					return font;

				// Three passes from strict to loose: full, family and PostScript names, then
				// family with face, then all of them together.
				var possibleMatches = getPossibleMatches(info => new[] { info.FullName, info.SystemFamilyName, info.PSName });
				if (possibleMatches.Empty())
					possibleMatches = getPossibleMatches(info => new[] { info.SystemFamilyName, info.SystemFamilyName + " " + info.SystemFaceName });
				if (possibleMatches.Empty())
					possibleMatches = getPossibleMatches(info => new[] { info.FullName, info.PSName, info.SystemFamilyName, info.SystemFamilyName + " " + info.SystemFaceName });
				if (possibleMatches.Any())
				{
					font = GetBestMatch(possibleMatches, fontInfo);
					return SetFuzzyMatchResult(fontInfo, font);
				}
				else
				{
					Log.Warning("No font match was found for " + fontInfo.DisplayName + " -- falling back to default font");
					// A Helvetica request is retried as Arial; the result is stored under the
					// original request so later lookups skip the retry.
					if (fontInfo.SystemFamilyName.IndexOf("helvetica", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						// newInfo is assigned and then changed without altering fontInfo, which
						// the cache key depends on.
						var newInfo = fontInfo;
						newInfo.SystemFamilyName = "Arial";
						font = FindFont(newInfo);
						return SetFuzzyMatchResult(fontInfo, font);
					}
					else
					{
						return SetFuzzyMatchResult(fontInfo, FallbackFont);
					}
				}
			}
		}

		Font SetFuzzyMatchResult(FontInfo fontInfo, Font font)
		{
			// Add throws on a duplicate key; this relies on the TryGetValue check done earlier
			// under the same lock.
			_fuzzyFontMap.Add(fontInfo, font);
			return font;
		}

		Font GetBestMatch(Font[] possibleMatches, FontInfo fontInfo)
		{
			// Widens the candidates to every font in their families so the best weight can be
			// chosen across the whole family.
			var span = possibleMatches
					   .SelectMany(f => AvailableTypefaces.FindFontGroup(f).Fonts)
					   .Distinct();
			// With no exact weight, the nearest OpenType weight wins and match weight breaks ties;
			// for example, a 600 request prefers 700 over 400.
			if (span.None(font => font.Info.Weight == fontInfo.Weight))
				return span.OrderBy(font => (font.Info.Weight.ToOpenTypeWeight() - fontInfo.Weight.ToOpenTypeWeight()).Abs())
						   .ThenByDescending(font => FontInfoExtensions.GetMatchWeight(fontInfo, font.Info))
						   .First();
			return span.OrderByDescending(font => fontInfo.GetMatchWeight(font.Info)).First();
		}
	}
}
