/*
 * Keeps list definitions keyed by a caller-chosen list index, each holding its levels in the order
 * they were added. A caller must call AddList for an index before AddLevel for it, because
 * AddLevel looks the list up with the dictionary indexer and throws for an unknown index. AddLevel
 * turns a numbering scheme into a NumberType and returns Bullet whenever the bullet flag is set,
 * whatever the scheme. Clear removes every list, and since list IDs come from the count, numbering
 * starts again at 1 afterwards.
 */
using Pro.Text.RTF.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pro.Text.RTF
{
    /// <summary>
    /// Immutable description of one list level: what follows the number, the number type, the
    /// format string and the starting number.
    /// </summary>
    class LevelData
    {
        public FollowType Follow { get; }
        public LevelNumberType.NumberType NumberType { get; }
        public string NumberingFormat { get; }
        public int StartNumber { get; }

        public LevelData(FollowType follow, LevelNumberType.NumberType numberType, string numberingFormat, int startNumber)
        {
            Follow = follow;
            NumberType = numberType;
            NumberingFormat = numberingFormat;
            StartNumber = startNumber;
        }
    }

    class ListData
    {
        public int ID { get; }
        /// <summary>
        /// Levels are appended in AddLevel call order, so a level's position in this list is its
        /// level order.
        /// </summary>
        public List<LevelData> Levels { get; } = new List<LevelData>();

        public ListData(int listID)
        {
            ID = listID;
        }
    }

    class ListTable
    {
        /// <summary>
        /// Keyed by the caller's list index; that key is separate from ListData.ID, which comes
        /// from the insertion count.
        /// </summary>
        private Dictionary<int, ListData> _listData = new Dictionary<int, ListData>();

        public ListData[] ListData
        {
            // Builds a new array on each read, in the dictionary's enumeration order.
            get { return _listData.Values.ToArray(); }
        }

        public void AddList(int listIndex)
        {
            // The ID is one more than the lists already stored: the first list gets 1, the second
            // 2. A repeated listIndex makes Dictionary.Add throw ArgumentException and leaves the
            // table unchanged.
            _listData.Add(listIndex, new ListData(_listData.Count + 1));
        }

        public void AddLevel(int listIndex, FollowType follow, NumberingScheme numberingScheme, string numberingFormat, bool isBullet, int startNumber)
        {
            // Throws KeyNotFoundException if AddList was never called for this index.
            ListData data = _listData[listIndex];
            data.Levels.Add(new LevelData(follow, ParseNumberingScheme(numberingScheme, isBullet), numberingFormat, startNumber));
        }

        public ListData GetListData(int listIndex)
        {
            // Unlike AddLevel, an unknown index gives null here instead of an exception.
            if (!_listData.ContainsKey(listIndex))
            {
                return null;
            }

            return _listData[listIndex];
        }

        public void Clear()
        {
            _listData.Clear();
        }

        private LevelNumberType.NumberType ParseNumberingScheme(NumberingScheme numberingScheme, bool isBullet)
        {
            // The bullet flag wins before the scheme is checked, so even a scheme the switch lacks
            // does not throw when isBullet is true.
            if (isBullet)
            {
                return LevelNumberType.NumberType.Bullet;
            }

            switch (numberingScheme)
            {
                case NumberingScheme.Arabic:
                    return LevelNumberType.NumberType.Arabic;

                case NumberingScheme.ArabicWithLeadingZero:
                    return LevelNumberType.NumberType.ArabicWithLeadingZero;

                case NumberingScheme.OrdinalNumber:
                    return LevelNumberType.NumberType.OrdinalNumber;

                case NumberingScheme.UppercaseRomanNumeral:
                    return LevelNumberType.NumberType.UppercaseRomanNumeral;

                case NumberingScheme.LowercaseRomanNumeral:
                    return LevelNumberType.NumberType.LowercaseRomanNumeral;

                case NumberingScheme.UppercaseLetter:
                    return LevelNumberType.NumberType.UppercaseLetter;

                case NumberingScheme.LowercaseLetter:
                    return LevelNumberType.NumberType.LowercaseLetter;

                case NumberingScheme.LowercaseRussianAlphabet:
                    return LevelNumberType.NumberType.LowercaseRussianAlphabet;

                case NumberingScheme.UppercaseRussianAlphabet:
                    return LevelNumberType.NumberType.UppercaseRussianAlphabet;

                case NumberingScheme.LowercaseGreekNumerals:
                    return LevelNumberType.NumberType.LowercaseGreekNumerals;

                case NumberingScheme.UppercaseGreekNumerals:
                    return LevelNumberType.NumberType.UppercaseGreekNumerals;

                // Any other scheme throws, and AddLevel then adds no level.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
