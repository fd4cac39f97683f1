/*
 * Builds, once per TypefaceLibrary, the catalogue of installed fonts. It gathers font file paths
 * from the machine-wide and per-user font registry keys and folders plus the Adobe CC sync folder,
 * opens every face of each file as a Font, and keeps the valid faces whose descriptions are
 * unique. A dictionary keyed by FontInfo both filters duplicates and holds the kept Font objects.
 * The sorted AllFonts array and the per-family FontGroups are derived from that dictionary at the
 * end of loading. All of this runs inside the constructor, so the properties are filled as soon as
 * an instance exists and are never reassigned.
 */
using Microsoft.Win32;
using Pro.Common.Collections;
using Pro.Common.FileSystem;
using Pro.Common.Logging;
using Pro.Common.Mathematics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace Pro.Text
{
    public class AvailableTypefaces
    {
        /// <summary>
        /// The extension test is case-insensitive, so ".TTF" passes too. The two collection formats
        /// can hold several faces, which is why loading walks face indices.
        /// </summary>
        private static readonly string[] SupportedExtensions = new[] { ".ttf", ".ttc", ".otf", ".otc" };

        /// <summary>
        /// The same subkey path is opened under both HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER. Each
        /// value's data is a font file name, either absolute or relative to the font folder paired
        /// with that key.
        /// </summary>
        private static readonly string FontRegKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

        private static readonly string SystemWideFontPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts);

        private static readonly string LocalUserFontPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts");

        private static readonly string AdobeCCFontPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Adobe", "CoreSync", "plugins", "livetype", "r");

        private TypefaceLibrary _library;

        /// <summary>
        /// Keyed by FontInfo, so faces whose FontInfo compare equal are kept once. The first one
        /// loaded wins, and this map holds the reference to each kept Font.
        /// </summary>
        private Dictionary<FontInfo, Font> _fontMap = new Dictionary<FontInfo, Font>();

        private Font[] _fonts;

        private FontGroup[] _fontGroups;

        public Font[] AllFonts
        {
            get
            {
                return _fonts;
            }
        }

        public FontGroup[] FontGroups
        {
            get
            {
                return _fontGroups;
            }
        }

        /// <summary>
        /// Loading is synchronous and reads the registry and file system. The library must already
        /// be usable, since every Font is created against its handle.
        /// </summary>
        internal AvailableTypefaces(TypefaceLibrary library)
        {
            _library = library;

            LoadFonts();
        }

        /// <summary>
        /// Returns false instead of throwing when the path is malformed. allowEmptyExtension lets
        /// extension-less files through: "abc" passes only when it is true, while "abc.woff" never
        /// passes.
        /// </summary>
        private static bool IsFileSupported(string filename, bool allowEmptyExtension)
        {
            try
            {
                var extension = Path.GetExtension(filename);

                return (allowEmptyExtension && string.IsNullOrEmpty(extension)) || SupportedExtensions.Contains(extension, System.StringComparer.OrdinalIgnoreCase);
            }
            catch (System.ArgumentException)
            {
                Log.Error($"Font file {filename} could not be loaded.");

                return false;
            }
        }

        private void LoadFonts()
        {
            // Registry-listed files and folder contents from all locations go into one shared
            // list, so a file named both in HKLM and in the system folder appears once. A null
            // key, from a missing subkey, skips straight to the folder scan.
            string[] getSystemFontFiles((RegistryKey registryKey, string directory)[] fontLocations)
            {
                var files = new List<string>();

                foreach (var (registryKey, directory) in fontLocations)
                {
                    if (registryKey != null)
                    {
                        foreach (var name in registryKey.GetValueNames())
                        {
                            var filename = (string)registryKey.GetValue(name);

                            if (!IsFileSupported(filename, false))
                                continue;

                            // Relative registry data such as "arial.ttf" is joined with the
                            // directory paired with this key.
                            if (!Path.IsPathRooted(filename))
                                filename = Path.Combine(directory, filename);

                            var normalizedFilename = filename.NormalizePath();

                            // Registry entries can name files that no longer exist, so only
                            // existing files are kept. Duplicates are compared after
                            // normalization.
                            if (!files.Contains(normalizedFilename) && File.Exists(normalizedFilename))
                                files.Add(normalizedFilename);
                        }

                        registryKey.Dispose();
                    }

                    if (Directory.Exists(directory))
                    {
                        foreach (var filename in Directory.EnumerateFiles(directory))
                        {
                            var normalizedFilename = filename.NormalizePath();

                            if (IsFileSupported(normalizedFilename, false) && !files.Contains(normalizedFilename))
                                files.Add(normalizedFilename);
                        }
                    }
                }

                return files.ToArray();
            }

            string[] getAdobeCCFontFiles()
            {
                if (!Directory.Exists(AdobeCCFontPath))
                    return System.Array.Empty<string>();

                var files = new List<string>();

                foreach (var filename in Directory.EnumerateFiles(AdobeCCFontPath))
                {
                    var normalizedFilename = filename.NormalizePath();

                    // Adobe CC font files don't have extensions so allow empty extensions.
                    if (IsFileSupported(normalizedFilename, true) && !files.Contains(normalizedFilename))
                        files.Add(normalizedFilename);
                }

                return files.ToArray();
            }

            // The current UI culture's LCID is handed to every Font constructed below.
            var languageID = (uint)CultureInfo.CurrentUICulture.LCID;

            void loadFonts(IEnumerable<string> fontFiles)
            {
                foreach (var fontFile in fontFiles)
                {
                    // faceCount starts at 1, so face 0 is always tried, and a valid face raises
                    // the bound to the file's FaceCount. For a .ttc reporting 3 faces, index 0
                    // loads, faceCount becomes 3, and indices 1 and 2 follow. If face 0 is
                    // invalid, the bound stays 1 and the file is left after one attempt.
                    for (int faceCount = 1, faceIndex = 0; faceIndex < faceCount; faceIndex++)
                    {
                        var font = new Font(_library, fontFile, faceIndex, languageID);

                        var keepFont = font.IsValidFont;

                        if (keepFont)
                        {
                            keepFont = false;

                            // Keep looping as long as there are unchecked faces
                            faceCount = System.Math.Max(faceCount, font.FaceCount);

                            // Faces without a system family or face name are dropped; grouping
                            // keys on SystemFamilyName.
                            if (!string.IsNullOrWhiteSpace(font.Info.SystemFamilyName) && !string.IsNullOrWhiteSpace(font.Info.SystemFaceName))
                            {
                                // An equal FontInfo means a second copy. System files load before
                                // per-user files and both load before Adobe files, so the earlier
                                // copy is kept and this one is disposed below.
                                if (_fontMap.ContainsKey(font.Info))
                                {
                                    Log.Warning("Duplicate font found");
                                }
                                else
                                {
                                    // Don't dispose of the font since it's being added to the map.
                                    keepFont = true;

                                    _fontMap.Add(font.Info, font);
                                }
                            }
                        }

                        // If no valid face was found, dispose of the unused font.
                        if (!keepFont)
                            font.Dispose();
                    }
                }
            }

            // Order matters for duplicates: machine-wide locations come first, then per-user, then
            // Adobe. OpenSubKey gives null for a missing key, which getSystemFontFiles tolerates.
            loadFonts(getSystemFontFiles(new[] { (Registry.LocalMachine.OpenSubKey(FontRegKey), SystemWideFontPath), (Registry.CurrentUser.OpenSubKey(FontRegKey), LocalUserFontPath) }));
            loadFonts(getAdobeCCFontFiles());

            _fonts = _fontMap.Values.OrderBy(f => f.Info.DisplayName).ToArray();

            // GroupBy keeps first-appearance order, so groups follow the display-name order of
            // their first font and keep their fonts sorted inside. Each group's display family
            // name comes from its first font.
            _fontGroups = _fonts.GroupBy(f => f.Info.SystemFamilyName).Collect(g => new FontGroup(g.Key, g.First().Info.DisplayFamilyName, g.ToArray())).ToArray();
        }

        /// <summary>
        /// Returns null when no loaded face has an equal FontInfo.
        /// </summary>
        internal Font GetFont(FontInfo fontInfo)
        {
            return _fontMap.TryGetValue(fontInfo, out var font) ? font : null;
        }

        /// <summary>
        /// A linear scan using Font equality, which compares file name and face index. Returns null
        /// if no group holds the font.
        /// </summary>
        public FontGroup FindFontGroup(Font font)
        {
            return FontGroups.FirstOrDefault(g => g.Fonts.Contains(font));
        }
    }
}
