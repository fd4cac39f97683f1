using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Pro.Common.Collections;
using Pro.Common.Utility;
using Pro.Localization;

namespace Pro.Text
{
	/// <summary>
	/// Represents a loaded font face. Can be used to identify a font within the system.
	/// </summary>
	public struct FontInfo : IEquatable<FontInfo>
	{
		/// <summary>
		/// System names prefer this tag so they stay stable whatever the user's UI language is.
		/// </summary>
		private const string SystemLanguageTag = "en-US";



		public string SystemFamilyName {get; set;}
		public string SystemFaceName {get; set;}
		public string DisplayFamilyName {get; set;}
		public string DisplayFaceName {get; set;}
		public string FullName {get; set;}
		public string PSName {get; set;}
		public FontWeight Weight {get; set;}
		public FontStretch Stretch {get; set;}
		public bool IsItalic {get; set;}

		/// <summary>
		/// SemiBold (600) and heavier count as bold.
		/// </summary>
		public bool IsBold => Weight >= FontWeights.SemiBold;

		/// <summary>
		/// Gets the font's name that should be displayed to the user.
		/// </summary>
		public string DisplayName
		{
			get
			{
				// Uses the display names when either is set. When both are empty it falls back to
				// FullName, then PSName.
				return (string.IsNullOrEmpty(DisplayFamilyName) && string.IsNullOrEmpty(DisplayFaceName))
					? (string.IsNullOrEmpty(FullName) ? PSName : FullName)
					: (DisplayFamilyName + " " + DisplayFaceName).Trim();
			}
		}



		/// <summary>
		/// Creates an instance with a specified family name and default weight
		/// and italic settings (Normal).
		/// </summary>
		public FontInfo(string familyName)
			: this(familyName, null, null)
		{
		}



		/// <summary>
		/// Creates an instance with the specified family, face and PostScript names,
		/// with a Normal weight and non-italic.
		/// </summary>
		public FontInfo(string familyName, string faceName, string psName)
			: this(familyName, faceName, psName, FontWeights.Normal, FontStretches.Normal, false)
		{
		}



		/// <summary>
		/// Creates an instance with the specified family name, face name, PostScript name,
		/// weight, stretch, and italic setting.
		/// </summary>
		public FontInfo(string familyName, string faceName, string psName, FontWeight weight,
			        FontStretch stretch, bool isItalic)
			: this(familyName, faceName, familyName, faceName, null, psName, weight, stretch, isItalic)
		{
		}



		/// <summary>
		/// Creates an instance with the specified system and display names, full name,
		/// PostScript name, weight, stretch, and italic setting.
		/// </summary>
		public FontInfo(string systemFamilyName, string systemFaceName,
					string displayFamilyName, string displayFaceName,
					string fullName, string psName,
					FontWeight weight, FontStretch stretch, bool isItalic)
		{
			SystemFamilyName = systemFamilyName;
			SystemFaceName = systemFaceName;
			DisplayFamilyName = displayFamilyName;
			DisplayFaceName = displayFaceName;
			FullName = fullName;
			PSName = psName;
			Weight = weight;
			Stretch = stretch;
			IsItalic = isItalic;
		}



		/// <summary>
		/// No full or PostScript name is available from a Typeface, so both stay null.
		/// </summary>
		public FontInfo(Typeface typeface)
		{
			string cultureName = CultureInfo.CurrentUICulture.IetfLanguageTag;

			// System names try en-US first and then the UI culture; display names below use the
			// reverse order.
			SystemFamilyName = GetLanguageSpecificName(typeface.FontFamily.FamilyNames, SystemLanguageTag, cultureName);
			SystemFaceName = GetLanguageSpecificName(typeface.FaceNames, SystemLanguageTag, cultureName);

			DisplayFamilyName = GetLanguageSpecificName(typeface.FontFamily.FamilyNames, cultureName, SystemLanguageTag);
			DisplayFaceName = GetLanguageSpecificName(typeface.FaceNames, cultureName, SystemLanguageTag);
			FullName = null;
			PSName = null;
			Weight = typeface.Weight;
			Stretch = typeface.Stretch;
			// Oblique is treated as italic, so the two styles compare as equal.
			IsItalic = typeface.Style == FontStyles.Italic || typeface.Style == FontStyles.Oblique;
		}



		private static string GetLanguageSpecificName(LanguageSpecificStringDictionary names, string primaryLanguageTag, string fallbackLanguageTag)
		{
			string getName(string languageTag) =>
				names.FirstOrDefault(n => n.Key.IetfLanguageTag.Equals(languageTag, StringComparison.OrdinalIgnoreCase)).Value;

			// An empty dictionary yields null. Otherwise the order is primary tag, then fallback
			// tag, then whatever name is listed first.
			return names.Empty() ? null : (getName(primaryLanguageTag) ?? getName(fallbackLanguageTag) ?? names.First().Value);
		}



		public override bool Equals(object obj)
		{
			return obj is FontInfo && Equals((FontInfo)obj);
		}



		public bool Equals(FontInfo other)
		{
			// Display names are left out, so the same face seen under different UI languages
			// compares equal.
			return SystemFamilyName == other.SystemFamilyName &&
				   SystemFaceName == other.SystemFaceName &&
				   FullName == other.FullName &&
				   PSName == other.PSName &&
				   Weight == other.Weight &&
				   Stretch == other.Stretch &&
				   IsItalic == other.IsItalic;
		}



		public override int GetHashCode()
		{
			return HashCodeHelper.GenerateHashCode(SystemFamilyName, SystemFaceName, FullName,
										           PSName, Weight, Stretch, IsItalic);
		}



		public static bool operator ==(FontInfo lhs, FontInfo rhs)
		{
			return lhs.Equals(rhs);
		}



		public static bool operator !=(FontInfo lhs, FontInfo rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}
