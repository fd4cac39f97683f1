/*
 * Holds an RTF color table as an indexed list plus a load cursor. A table can be read in order,
 * re-read over its existing entries after ResetLoadIndex, and extended on demand when colors are
 * looked up. Index 0 is treated as the default entry unless a caller asks otherwise.
 */
using Pro.Common.Collections;
using Pro.Common.Utility;
using System.Collections.Generic;
using System.Windows.Media;

namespace Pro.Text.RTF
{
    internal class ColorTable
    {
        public static readonly Color DefaultColor = Colors.Black;

        private readonly List<Color> _colors = new List<Color>();

        private int _loadIndex;

        public int EntryCount => _colors.Count;

        /// <summary>
        /// An existing slot is left as it is and skipped; otherwise black is appended.
        /// </summary>
        public void LoadDefaultColor()
        {
            if (_loadIndex < _colors.Count)
                _loadIndex++;
            else
                AddColor(DefaultColor);
        }

        public void LoadRGBAColor(byte r, byte g, byte b, byte a)
        {
            LoadColor(Color.FromArgb(a, r, g, b));
        }

        public void LoadNormalizedRGBAColor(double r, double g, double b, double a)
        {
            LoadColor(ColorExtensions.FromNormalizedRGBA(r, g, b, a));
        }

        public void LoadGrayscaleColor(double g, double a)
        {
            LoadColor(ColorExtensions.FromGrayscale(g, a));
        }

        public void LoadCMYKAColor(double c, double m, double y, double k, double a)
        {
            LoadColor(ColorExtensions.FromCMYKA(c, m, y, k, a));
        }

        private void LoadColor(Color color)
        {
            // Overwrites at the cursor while reloading: [Black, Red], after ResetLoadIndex and a
            // blue load, becomes [Blue, Red] with the cursor at 1.
            if (_loadIndex < _colors.Count)
                _colors[_loadIndex++] = color;
            else
                AddColor(color);
        }

        public void ResetLoadIndex()
        {
            _loadIndex = 0;
        }

        /// <summary>
        /// Without allowIndexZero, entry 0 is reserved. An empty table first gets the default black
        /// at 0, the search starts at 1, and a miss appends. Asking an empty table for black
        /// therefore returns 1.
        /// </summary>
        public int GetIndex(Color color, bool allowIndexZero = false)
        {
            if (!allowIndexZero && _colors.Empty())
                LoadDefaultColor();

            var index = _colors.IndexOf(color, allowIndexZero ? 0 : 1);

            return index >= (allowIndexZero ? 0 : 1) ? index : AddColor(color);
        }

        public Color GetColor(int index)
        {
            // Out-of-range indices read as black.
            return index >= 0 && index < _colors.Count ? _colors[index] : DefaultColor;
        }

        public void Clear()
        {
            _colors.Clear();

            _loadIndex = 0;
        }

        private int AddColor(Color color)
        {
            _colors.Add(color);

            // Every append advances the cursor, including appends made through GetIndex.
            _loadIndex++;

            return _colors.Count - 1;
        }
    }
}
