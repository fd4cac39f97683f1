/*
 * Provides set-like helpers over Range values with inclusive Start and End: containment and
 * overlap tests, the bounds of a range array, and ways to combine arrays. Join combines selections
 * by toggling their boundaries, while Compact sorts by Start and merges overlapping ranges; both
 * leave out Range.All whenever they actually combine more than one range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pro.Common.Collections;

namespace Pro.Text
{
    public static class RangeExtensions
    {
        #region Equality and Range Comparison

        public static bool Contains(this Range lhs, int rhs) => lhs.Contains(new Range(rhs));
        public static bool Contains(this Range lhs, Range rhs) => (rhs.Start >= lhs.Start) && (rhs.End <= lhs.End);

        /// <summary>
        /// Endpoints count as shared, so 0..5 and 5..9 intersect while 0..4 and 5..9 do not.
        /// </summary>
        public static bool Intersects(this Range lhs, Range rhs) => (lhs.Start >= rhs.Start && lhs.Start <= rhs.End) ||
                                                                    (lhs.End >= rhs.Start && lhs.End <= rhs.End) ||
                                                                    lhs.Contains(rhs) ||
                                                                    rhs.Contains(lhs);
        #endregion Equality and Range Comparison

        #region Array Information Methods

        public static bool IsEmpty(this Range[] ranges) => (ranges == null) || ranges.Empty();
        public static bool ContainsSelection(this Range[] ranges) => (!ranges.IsEmpty()) && ranges.Any(r => r.IsSelection);

        public static int FirstIndex(this Range[] ranges)
        {
            if (ranges.IsEmpty())
            {
                return 0;
            }
            // Negative bounds count as 0, and a null or empty array gives 0; LastIndex follows the
            // same rules.
            return ranges.Min(r => Math.Max(r.Start, 0));
        }

        public static int LastIndex(this Range[] ranges)
        {
            if (ranges.IsEmpty())
            {
                return 0;
            }
            return ranges.Max(r => Math.Max(r.End, 0));
        }

        #endregion Array Information Methods

        #region Array Modification Methods

        public static Range Merge(this Range lhs, Range rhs) => new Range(lhs.Start < rhs.Start ? lhs.Start : rhs.Start,
                                                                          lhs.End > rhs.End ? lhs.End : rhs.End);

        public static Range[] Join(this Range[] lhs, Range rhs) => lhs.Join(rhs.ToEnumerable());
        /// <summary>
        /// If either side is null or empty, the other is returned unfiltered, non-selections and
        /// Range.All included.
        /// </summary>
        public static Range[] Join(this Range[] lhs, IEnumerable<Range> rhs)
        {
            var isLHSEmpty = lhs.IsEmpty();
            var isRHSEmpty = (rhs == null) || rhs.Empty();
            if (isRHSEmpty && isLHSEmpty)
            {
                return Array.Empty<Range>();
            }

            if (isLHSEmpty)
            {
                return rhs.ToArray();
            }

            if (isRHSEmpty)
            {
                return lhs;
            }

            var indices = new List<int>();
            // Each boundary is toggled, so a boundary shared by two ranges cancels out; only
            // selections other than Range.All take part.
            void toggleIndex(int index)
            {
                if (indices.Contains(index))
                {
                    indices.Remove(index);
                    return;
                }

                indices.Add(index);
            }
            void processRanges(IEnumerable<Range> ranges)
            {
                foreach (var range in ranges)
                {
                    if (range.IsSelection && (range != Range.All))
                    {
                        toggleIndex(range.Start);
                        toggleIndex(range.End);
                    }
                }
            }
            processRanges(lhs);
            processRanges(rhs);

            if (indices.Empty())
            {
                return Array.Empty<Range>();
            }

            // Sorted boundaries are paired in order: [2..5] with [5..8] leaves {2,8}, giving
            // [2..8], while [2..8] with [4..6] leaves 2,4,6,8, giving [2..4] and [6..8].
            indices.Sort();
            var result = new Range[indices.Count / 2];
            for (int i = 0; i < indices.Count; i += 2)
            {
                result[i / 2] = new Range(indices[i], indices[i + 1]);
            }
            return result;
        }

        /// <summary>
        /// A null array yields an empty one; OrderBy keeps ranges with equal starts in their input
        /// order.
        /// </summary>
        public static Range[] Sort(this Range[] ranges) => ranges?.OrderBy(r => r.Start).ToArray() ?? Array.Empty<Range>();

        public static Range[] Compact(this Range[] ranges)
        {
            if (ranges.IsEmpty())
            {
                return Array.Empty<Range>();
            }

            // A lone range is returned as is, even Range.All.
            if (ranges.Length == 1)
            {
                return ranges;
            }

            var overlap = new List<Range>();
            foreach (var range in ranges.Sort())
            {
                if (range == Range.All)
                {
                    continue;
                }

                var append = true;
                // Merges into the first kept range it intersects; with input sorted by Start,
                // [1..3],[2..6],[8..9] becomes [1..6],[8..9].
                for (int i = 0; i < overlap.Count; i++)
                {
                    var item = overlap[i];
                    if (item.Intersects(range))
                    {
                        overlap[i] = item.Merge(range);
                        append = false;
                        break;
                    }
                }
                if (append)
                {
                    overlap.Add(range);
                }
            }
            return overlap.ToArray();
        }

        #endregion Array Modification Methods
    }
}
