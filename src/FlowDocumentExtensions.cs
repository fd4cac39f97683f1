/*
 * Turns character ranges over a source string into WPF TextRanges in a FlowDocument whose text
 * runs come from that string. For each range it walks the document's content positions from the
 * start, locates each text run in the string, and emits a TextRange for the part of the range
 * inside that run, so a range spanning several runs yields several TextRanges.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using Pro.Common.Mathematics;
using Pro.Common.Strings;

namespace Pro.Text
{
    public static class FlowDocumentExtensions
    {
        /// <summary>
        /// Treats the whole text as the sub-text, starting at offset 0.
        /// </summary>
        public static IEnumerable<TextRange> FindTextRanges(this FlowDocument document, IEnumerable<Range> ranges, string text) => FindTextRanges(document, ranges, 0, text, text);
        public static IEnumerable<TextRange> FindTextRanges(this FlowDocument document, IEnumerable<Range> ranges, int offset, string completeText, string subText)
        {
            var textRanges = new List<TextRange>();
            var utf32Indices = completeText.GetUTF32Indices().ToArray();
            // Counts the entries from GetUTF32Indices that lie below i; that count is added to
            // range positions, so with entries {2} a Start of 5 becomes 6.
            var utf32IndexOffset = new System.Func<int, int>(i => utf32Indices.Count(u => u < i));

            if (ranges != null)
            {
                foreach (var range in ranges)
                {
                    var maxSubtextIndex = (offset + subText.Length) - 1;
                    var startIndexOffset = utf32IndexOffset(range.Start);
                    var endIndexOffset = utf32IndexOffset(range.End);
                    var rangeStart = (range.Start - offset) + startIndexOffset;
                    var rangeEnd = (range.End - offset) + endIndexOffset;
                    var clampedRangeStart = MathHelper.Clamp(rangeStart, 0, maxSubtextIndex);
                    var clampedRangeEnd = MathHelper.Clamp(rangeEnd, 0, maxSubtextIndex);
                    // A range is skipped when its adjusted start lies past the last sub-text index
                    // or its adjusted end is below 0; for every range the walk and the run search
                    // restart from the beginning.
                    if ((rangeStart <= maxSubtextIndex) && (rangeEnd >= 0))
                    {
                        var subtextOffset = 0;
                        var pointer = document.ContentStart;
                        while (pointer != null)
                        {
                            //  Starting at the beginning of the content...
                            if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                            {
                                //  ... if a run of text is found ...
                                var runText = pointer.GetTextInRun(LogicalDirection.Forward);
                                // Searching from just after the last matched run makes repeated
                                // run text map to successive occurrences rather than always the
                                // first.
                                var textIndex = completeText.Substring(offset + subtextOffset).IndexOf(runText);
                                //  ... and it's found within the remaining text...
                                if (textIndex >= 0)
                                {
                                    textIndex += offset + subtextOffset;
                                    rangeStart = (range.Start - textIndex) + startIndexOffset;
                                    rangeEnd = (range.End - textIndex) + endIndexOffset;
                                    var maxRunTextIndex = (runText.Length - 1);
                                    if ((rangeStart <= maxRunTextIndex) && (rangeEnd >= 0))
                                    {
                                        clampedRangeStart = MathHelper.Clamp(rangeStart, 0, maxRunTextIndex);
                                        clampedRangeEnd = MathHelper.Clamp(rangeEnd, 0, maxRunTextIndex);
                                        var textRangeStart = pointer.GetPositionAtOffset(clampedRangeStart);
                                        // Range ends are inclusive, hence the +1. With offset 0
                                        // and no UTF-32 entries, a run "hello" found at 10 and a
                                        // range 12..20 give 2..10 relative to the run, clamped to
                                        // 2..4, so the TextRange covers "llo".
                                        var textRangeEnd = textRangeStart.GetPositionAtOffset((clampedRangeEnd - clampedRangeStart) + 1);
                                        textRanges.Add(new TextRange(textRangeStart, textRangeEnd));
                                    }
                                    // Only runs found in the text advance the search position,
                                    // to the end of the find; runs not found leave it unchanged.
                                    subtextOffset = textIndex - offset + runText.Length;
                                }
                            }
                            pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
                        }
                    }
                }
            }
            return textRanges;
        }
    }
}
