using System;
using System.Linq;
using System.Windows;
using Pro.Common.Utility;

namespace Pro.Text
{
    public static class FontHelper
    {
        /// <summary>
        /// Picks a font from the group by style. Regular and italic prefer the lightest weight;
        /// bold prefers the weight nearest Bold (700). Returns null for a null group or when no
        /// font matches.
        /// </summary>
        public static Font FindFont(FontGroup fontGroup, bool isBold, bool isItalic)
        {
            if (fontGroup == null)
            {
                return null;
            }

            if (!isBold && !isItalic)
            {
                return (from font in fontGroup.Fonts where !(font.Info.IsBold || font.Info.IsItalic) orderby font.Info.Weight.ToOpenTypeWeight() select font).FirstOrDefault();
            }

            else if (!isBold && isItalic)
            {
                return (from font in fontGroup.Fonts where !font.Info.IsBold && font.Info.IsItalic orderby font.Info.Weight.ToOpenTypeWeight() select font).FirstOrDefault();
            }

            else if (isBold && !isItalic)
            {
                return (from font in fontGroup.Fonts where font.Info.IsBold && !font.Info.IsItalic orderby Math.Abs(font.Info.Weight.ToOpenTypeWeight() - FontWeights.Bold.ToOpenTypeWeight()) select font).FirstOrDefault();
            }

            return (from font in fontGroup.Fonts where font.Info.IsBold && font.Info.IsItalic orderby Math.Abs(font.Info.Weight.ToOpenTypeWeight() - FontWeights.Bold.ToOpenTypeWeight()) select font).FirstOrDefault();
        }

        public static bool IsBoldAvailable(this FontInfo info) => info.GetFontGroup()?.IsBoldAvailable() == true;
        public static bool IsBoldAvailable(this FontGroup group)
        {
            var weights = group.Fonts.Select(f => f.Info.Weight);
            // Bold counts as available only when the group has weights both below and at or above
            // SemiBold, so a toggle has a face to switch to in each direction.
            return weights.Any(f => f < FontWeights.SemiBold) && weights.Any(f => f >= FontWeights.SemiBold);
        }

        public static bool IsItalicAvailable(this FontInfo info) => info.GetFontGroup()?.IsItalicAvailable() == true;
        public static bool IsItalicAvailable(this FontGroup group) => group.Fonts.Any(f => f.Info.IsItalic);

        public static FontInfo ToggleBold(this FontInfo currentFontInfo)
        {
            // Under unit tests no typeface library is used, and a font that is in no group (one
            // that is not installed) has no face to switch to; the passed FontInfo is then
            // changed in place and returned.
            var fontGroup = UnitTestDetector.IsInUnitTest ? null : currentFontInfo.GetFontGroup();
            if (fontGroup == null)
            {
                //  If a bold font is not available, simply set the weight of the font.
                currentFontInfo.Weight = (currentFontInfo.IsBold) ? FontWeights.Normal : FontWeights.Bold;
                return currentFontInfo;
            }

            var isBold = currentFontInfo.IsBold;
            var isItalic = currentFontInfo.IsItalic;
            //  If the font isn't available, then light = not bold, heavy = bold, same = italic or not italic.
            var font = FindFont(fontGroup, !isBold, isItalic)
                    ?? FindFont(fontGroup, !isBold, false)
                    ?? fontGroup.Fonts.FirstOrDefault();
            return font.Info;
        }

        public static FontInfo ToggleItalic(this FontInfo currentFontInfo)
        {
            var fontGroup = UnitTestDetector.IsInUnitTest ? null : currentFontInfo.GetFontGroup();
            if (fontGroup == null)
            {
                //  If an italic font is not available, simply toggle IsItalic.
                currentFontInfo.IsItalic = !currentFontInfo.IsItalic;
                return currentFontInfo;
            }

            var isBold = currentFontInfo.IsBold;
            var isItalic = currentFontInfo.IsItalic;
            // Same fallback order as ToggleBold, with the italic flag toggled.
            var font = FindFont(fontGroup, isBold, !isItalic)
                    ?? FindFont(fontGroup, false, !isItalic)
                    ?? fontGroup.Fonts.FirstOrDefault();
            return font.Info;
        }

        private static Font GetFont(this FontInfo info) => SharedTypefaceLibrary.Library.FindFont(info);
        private static FontGroup GetFontGroup(this FontInfo fontInfo) => fontInfo.GetFont().GetFontGroup();
        private static FontGroup GetFontGroup(this Font font) => SharedTypefaceLibrary.Library.AvailableTypefaces.FindFontGroup(font);
    }
}
