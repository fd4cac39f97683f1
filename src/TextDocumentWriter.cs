/*
 * Serializes a TextDocument to RTF by driving the DocumentWriter base in a fixed order:
 * PrepareWrite, then every list with its levels, then page width and margins, then each paragraph,
 * and finally CompleteWrite, whose string is returned. Each paragraph has its settings reset and
 * then written in full, including list membership, bullet text, indents and spacing. Within a
 * paragraph, character formatting is written only where a run's settings differ from the previous
 * run's. The first run is the exception: every attribute is written for it, whatever its value.
 */
using System.Linq;
using System.Windows;
using Pro.Common.Collections;
using Pro.Text.RTF;
using Pro.Text.Runs;

namespace Pro.Text
{
    /// <summary>
    /// Writes the rich text of a TextDocument as rtf.
    /// </summary>
    public class TextDocumentWriter : DocumentWriter
    {
        /// <summary>
        /// Returns the complete RTF data for a text document.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public string WriteDocument(TextDocument document)
        {
            // Called before any other writer call here. Lists are written first so that ChangeList
            // in the paragraphs can refer to them by the loop index i.
            PrepareWrite();
            // add lists and their levels
            for (var i = 0; i < document.ListSettingsCollection.Count; i++)
            {
                AddList(i);
                var list = document.ListSettingsCollection[i];
                for (var j = 0; j < list.Levels.Count; j++)
                {
                    var level = list.Levels[j];
                    AddLevel(i, level.Follow, level.NumberingScheme, level.NumberingFormat, level.IsBullet,
                             level.StartNumber);
                }
            }
            // set the page layout
            SetPaperWidth(document.Settings.LayoutWidth);
            SetLeftMargin(document.Settings.Margins.Left);
            SetRightMargin(document.Settings.Margins.Right);
            SetTopMargin(document.Settings.Margins.Top);
            SetBottomMargin(document.Settings.Margins.Bottom);
            // create the actual rich text by iterating through all of its contained paragraphs und runs
            foreach (var p in document)
            {
                // create paragraphs
                StartParagraph();
                ResetParagraphSettings();
                var paragraphSettings = p.Settings;
                var lastRunSettings = Constants.DefaultRunSettings;
                var isFirstRunInParagraph = true;
                // set tabs
                paragraphSettings.TabStops.ForEach(s => AddTabStop(s.Position, s.Type));
                if (paragraphSettings.IsPartOfList)
                {
                    var listIndex = paragraphSettings.ListIndex;
                    ChangeList(listIndex);
                    var level = paragraphSettings.LevelIndex;
                    ChangeLevel(level);
                    // A list index past the end of the document's list collection falls back to a
                    // new LevelSettings that carries only the paragraph's level index, so no
                    // lookup into the collection is made.
                    var levelSettings = listIndex >= document.ListSettingsCollection.Count
                        ? new LevelSettings { LevelIndex = paragraphSettings.LevelIndex }
                        : document.ListSettingsCollection[listIndex].Levels.GetLevelSettings(level);
                    // Without an explicit bullet color, the first run's primary fill color is
                    // used. The bullet size below also reads the first run's character size.
                    var bulletColor = paragraphSettings.BulletColor ?? p[0].Settings.Fill.PrimaryColor;
                    // The bullet size is written in absolute terms. For example, a scalar of 0.5
                    // with a first-run size of 24 gives 12. The reader turns this back into a
                    // ratio.
                    // The number counts the earlier paragraphs of this list at this level since
                    // the last paragraph of the list at a lower level.
                    var number = document.TakeWhile(q => !ReferenceEquals(q, p)).Reverse()
                        .Where(q => q.Settings.IsPartOfList && q.Settings.ListIndex == listIndex)
                        .TakeWhile(q => q.Settings.LevelIndex >= level)
                        .Count(q => q.Settings.LevelIndex == level);
                    // Worked number: paragraphs of one list at levels 0, 1, 1, 0 in order get 0,
                    // 0, 1, 1. The second level-1 paragraph counts one earlier level-1 paragraph.
                    // The last level-0 paragraph scans past both level-1 paragraphs to the first
                    // one. Paragraphs of other lists are filtered out and do not break the count.
                    SetListTextSettings(bulletColor, paragraphSettings.BulletScalar * p[0].Settings.CharacterSize, levelSettings.GetFlatText(number));
                }
                SetLeftIndent(paragraphSettings.LeftIndent);
                SetFirstLineIndent(paragraphSettings.FirstLineIndent);
                SetRightIndent(paragraphSettings.RightIndent);
                // set additional paragraph options
                ChangeAlignment(paragraphSettings.Alignment);
                ChangeParagraphSpacing(true, paragraphSettings.BeforeParagraph);
                ChangeParagraphSpacing(false, paragraphSettings.AfterParagraph);
                ChangeLineSpacing(paragraphSettings.SpacingMode, paragraphSettings.LineSpacing);
                ChangeAdditionalLineSpacing(paragraphSettings.AdditionalLineSpacing);
                // insert the run contents
                foreach (var run in p)
                {
                    var runSettings = run.Settings;
                    // lastRunSettings starts as the defaults but is never compared for the first
                    // run, because isFirstRunInParagraph forces every attribute out. The font name
                    // falls back from PSName to FullName to family plus face name, taking the
                    // first that is not blank or whitespace.
                    if (isFirstRunInParagraph || runSettings.Font != lastRunSettings.Font)
                    {
                        if (!string.IsNullOrWhiteSpace(runSettings.Font.PSName))
                            SwitchFont(runSettings.Font.PSName);
                        else if (!string.IsNullOrWhiteSpace(runSettings.Font.FullName))
                            SwitchFont(runSettings.Font.FullName);
                        else
                            SwitchFont(runSettings.Font.SystemFamilyName + " " + runSettings.Font.SystemFaceName);
                    }
                    // Bold and italic are compared separately from the font check above, so a
                    // change of weight or slant is written even when the name is unchanged.
                    if (isFirstRunInParagraph || runSettings.Font.IsBold != lastRunSettings.Font.IsBold)
                    {
                        if (runSettings.Font.IsBold) StartBold();
                        else EndBold();
                    }
                    if (isFirstRunInParagraph || runSettings.Font.IsItalic != lastRunSettings.Font.IsItalic)
                    {
                        if (runSettings.Font.IsItalic) StartItalic();
                        else EndItalic();
                    }
                    if (isFirstRunInParagraph || runSettings.Underline != lastRunSettings.Underline)
                    {
                        if (runSettings.Underline) StartUnderline();
                        else EndUnderline();
                    }
                    if (isFirstRunInParagraph || runSettings.Strikethrough != lastRunSettings.Strikethrough)
                    {
                        if (runSettings.Strikethrough) StartStrikethrough();
                        else EndStrikethrough();
                    }
                    if (isFirstRunInParagraph || runSettings.CharacterSize != lastRunSettings.CharacterSize)
                        ChangeFontSize(runSettings.CharacterSize);
                    if (isFirstRunInParagraph || runSettings.CharacterSpacing != lastRunSettings.CharacterSpacing)
                        ChangeCharacterSpacing(runSettings.CharacterSpacing);
                    // Fills are compared as whole values, but only the primary color is written.
                    if (isFirstRunInParagraph || runSettings.Fill != lastRunSettings.Fill)
                        SetFillColor(runSettings.Fill.PrimaryColor);
                    if (isFirstRunInParagraph || runSettings.StrokeThickness != lastRunSettings.StrokeThickness)
                        SetStrokeThickness(runSettings.StrokeThickness);
                    if (isFirstRunInParagraph || runSettings.StrokeColor != lastRunSettings.StrokeColor)
                        SetStrokeColor(runSettings.StrokeColor);
                    if (isFirstRunInParagraph || runSettings.ScriptLevel != lastRunSettings.ScriptLevel)
                    {
                        // The sign selects the kind: 2 writes superscript level 2, -2 writes
                        // subscript level 2, and 0 ends scripting. The reader stores subscript
                        // levels negated, which reverses this.
                        var level = runSettings.ScriptLevel;
                        if (level > 0) StartSuperscript(level);
                        else if (level < 0) StartSubscript(-level);
                        else EndScript();
                    }
                    if (isFirstRunInParagraph || runSettings.UnderlineColor != lastRunSettings.UnderlineColor)
                    {
                        if (runSettings.UnderlineColor.HasValue)
                            StartUnderlineColor(runSettings.UnderlineColor.Value);
                        else EndUnderlineColor();
                    }
                    if (isFirstRunInParagraph || runSettings.HighlightColor != lastRunSettings.HighlightColor)
                    {
                        // A highlight color is written both as a highlight and as a background
                        // color. The reader maps both back to HighlightColor.
                        if (runSettings.HighlightColor.HasValue)
                        {
                            StartHighlightColor(runSettings.HighlightColor.Value);
                            StartBackgroundColor(runSettings.HighlightColor.Value);
                        }
                        else
                        {
                            EndHighlightColor();
                            EndBackgroundColor();
                        }
                    }
                    // Runs of any other type write no content, but they still become
                    // lastRunSettings, so the next run is compared against their formatting.
                    switch (run.RunType)
                    {
                        case RunType.Text:
                            InsertPlainText(((TextRun)run).Text);
                            break;

                        case RunType.Tab:
                            InsertTabs(((TabRun)run).TabCount);
                            break;
                    }
                    lastRunSettings = runSettings;
                    isFirstRunInParagraph = false;
                }
            }
            // The returned RTF string covers everything written since PrepareWrite.
            return CompleteWrite();
        }
    }
}
