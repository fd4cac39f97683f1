using Pro.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pro.Text
{
	/// <summary>
	/// Holds the single level a ListPreset member describes. Members without this attribute get no
	/// preset.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	internal class ListPresetDataAttribute : Attribute
    {
        public NumberingScheme NumberingScheme      { get; }
        public BulletType BulletType                { get; }
        public bool IsBullet                        { get; }
        public string Prefix                        { get; }
        public string Suffix                        { get; }

        public ListPresetDataAttribute(NumberingScheme numberingScheme, string prefix, string suffix)
        {
            NumberingScheme = numberingScheme;
            // Null is turned into empty so that it compares equal to the empty prefix and suffix a
            // LevelSettings starts with.
            Prefix = prefix ?? string.Empty;
            Suffix = suffix ?? string.Empty;
        }
        
        public ListPresetDataAttribute(BulletType bulletType, string prefix, string suffix)
        {
            BulletType = bulletType;
            IsBullet = true;
            Prefix = prefix ?? string.Empty;
            Suffix = suffix ?? string.Empty;
        }
    }

    /// <summary>
    /// Provides factory functionaility for the creation of instances of <see cref="ListSettings"/> with provided data.
    /// </summary>
    public static class ListPresetFactory
    {
        private static IEnumerable<ListPreset> ListPresets { get; }
        private static Dictionary<ListPreset, ListSettings> _presetData;

        static ListPresetFactory()
        {
            ListPresets = Enum.GetValues(typeof(ListPreset)).Cast<ListPreset>().ToArray();

            _presetData = new Dictionary<ListPreset, ListSettings>();
            foreach (var preset in ListPresets)
            {
                var data = preset.GetAttribute<ListPreset, ListPresetDataAttribute>();
                // Members without data, such as None, are left out of the map. LoadPreset handles
                // None on its own; other such members would not be found.
                if (data is object)
                {
                    var settings = new ListSettings();
                    settings.Levels.AddLevel(new LevelSettings
                    {
                        BulletType = data.BulletType,
                        IsBullet = data.IsBullet,
                        NumberingScheme = data.NumberingScheme,
                        Prefix = data.Prefix,
                        Suffix = data.Suffix,
                    });
                    _presetData.Add(preset, settings);
                }
            }
        }

        /// <summary>
        /// Loads the preset for the given <paramref name="preset"/> .
        /// </summary>
        /// <param name="preset">The <see cref="ListPreset"/> to determine the settings for.</param>
        /// <returns>A <see cref="ListSettings"/> object with the preset information.</returns>
        public static ListSettings LoadPreset(ListPreset preset) => preset == ListPreset.None ?
            new ListSettings() :
            _presetData[preset].Clone();

        /// <summary>
        /// Matches the given <paramref name="settings"/> against those avaliable in <see cref="ListPreset"/>.
        /// </summary>
        /// <param name="settings">The <see cref="LevelSettings"/> to determine the preset for.</param>
        /// <returns>The <see cref="ListPreset"/> with the highest matching score.</returns>
        public static ListPreset MatchToPreset(LevelSettings settings)
        {
            var matches = ListPresets
                .Select(p => new { Preset = p, Score = WeightedPresetSearch(settings, p.GetAttribute<ListPreset, ListPresetDataAttribute>()) })
                .Where(p => p.Score > 0)
                .OrderBy(p => p.Score)
                .Select(p => p.Preset);
            return matches.LastOrDefault();
        }

        private static int WeightedPresetSearch(LevelSettings settings, ListPresetDataAttribute presetData)
        {
            // -1 keeps presets without data out, since only positive scores are kept.
            if (presetData == null)
                return -1;

            // A preset of the other mode scores 0, which leaves it out, so a numbered level never
            // matches a bullet preset through the default scheme, prefix and suffix they share.
            if (settings.IsBullet != presetData.IsBullet)
                return 0;

            var score = 0;
            // The bullet counts only in bullet mode, while the numbering scheme is compared in
            // either mode.
            if (settings.IsBullet && settings.BulletType == presetData.BulletType)
                score += 1;
            if (settings.NumberingScheme == presetData.NumberingScheme)
                score += 1;
            if (settings.Prefix == presetData.Prefix)
                score += 1;
            if (settings.Suffix == presetData.Suffix)
                score += 1;

            return score;
        }
    }
}
