/*
 * Turns a FontInfo into one comma-separated string of its six names followed by its weight,
 * stretch and italic flag, and back again. Decode reads the segments in the same order Encode
 * writes them and passes them to the nine-argument constructor.
 */
using System;
using Pro.Common.Utility;

namespace Pro.Text
{
	/// <summary>
	/// Provides support for roundtrip serialization of the FontInfo.
	/// </summary>
	public static class FontInfoExtensions
	{
		public static string Encode(FontInfo font)
		{
			// Weight and stretch are written as OpenType numbers, which Decode turns back with
			// FromOpenTypeWeight and FromOpenTypeStretch.
			return string.Join(",",
				font.SystemFamilyName,
				font.SystemFaceName,
				font.DisplayFamilyName,
				font.DisplayFaceName,
				font.FullName,
				font.PSName,
				font.Weight.ToOpenTypeWeight(),
				font.Stretch.ToOpenTypeStretch(),
				font.IsItalic);
		}



		public static FontInfo Decode(string value)
		{
			string[] segments = value.Split(',');
			// Encode writes a null name as an empty segment, so an empty segment reads back as null.
			string name(int index) => segments[index].Length == 0 ? null : segments[index];
			return new FontInfo(
				name(0),
				name(1),
				name(2),
				name(3),
				name(4),
				name(5),
				System.Windows.FontWeight.FromOpenTypeWeight(int.Parse(segments[6])),
				System.Windows.FontStretch.FromOpenTypeStretch(int.Parse(segments[7])),
				segments[8].Decode());
		}



		/// <summary>
		/// Scores how closely a candidate matches the font: a face name match adds 1, stretch adds
		/// 2, weight adds 3 and italic adds 3, so 9 is a full match. For example, a candidate with
		/// equal weight and italic but a different stretch and face name scores 6.
		/// </summary>
		public static int GetMatchWeight(this FontInfo fontInfo, FontInfo candidate)
		{
			int weight = 0;

			if (String.Equals(candidate.SystemFaceName, fontInfo.SystemFaceName, StringComparison.OrdinalIgnoreCase))
				++weight;

			if (candidate.Stretch == fontInfo.Stretch)
				weight += 2;

			if (candidate.Weight == fontInfo.Weight)
				weight += 3;

			if (candidate.IsItalic == fontInfo.IsItalic)
				weight += 3;

			return weight;
		}
	}
}
