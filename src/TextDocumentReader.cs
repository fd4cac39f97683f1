using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Pro.Common.Collections;
using Pro.Text.RTF;
using Pro.Text.Runs;
using TokenReader = Pro.Text.RTF.TokenReader;

namespace Pro.Text
{
    /// <summary>
    /// Refactored DocumentReader to handle text documents used within TextTransformations. The reader is a visitor for RTF-parsed control words and contains
    /// methods to generate a document structure sensible to TT.
    /// Some abilities of a regular RTF reader are missing (bullet scalar size, spacings in points etc.), because these attributes are not handled by TT.
    /// </summary>
    public class TextDocumentReader : DocumentReader
    {
        private const string DefaultPlaceholderText = "Double-click to edit";
        private readonly Stack<RunSettings> _runSettingsStack = new Stack<RunSettings>();
        private TextDocument _document;
        private Paragraph _paragraph;
        private double? _bulletSize;
        private double? _fontSize;
        private RunBase _run;
        private bool _isRunUsed;
        private RunSettings _runSettings;
        private FontInfo _font;

        /// <summary>
        /// Reads a document based on its specified Rtf data.
        /// </summary>
        /// <param name="rtfData">Complete Rtf data of the file.</param>
        /// <returns></returns>
        public TextDocument ReadDocument(string rtfData)
        {
            // A fresh document starts with one paragraph holding one run, and parsing writes into
            // that pair first. This way an empty input still gives a document with one paragraph
            // and one run, not an empty one.
            _document = new TextDocument();
            // replace the native first paragraph of the TextDocument with the first paragraph that is parsed
            _paragraph = _document.First();
            // replace the current run in case we get a tab parsed directly in the beginning...
            _run = _paragraph.First();
            // The native run is not yet used, so the first inserted text fills it rather than
            // appending a second run beside it.
            _isRunUsed = false;
            _runSettings = _run.Settings;
            // The stack is cleared because a reader instance can be reused, and leftover groups
            // from an earlier document would otherwise pop into this one.
            _runSettingsStack.Clear();
            // The bullet scalar's sizes are reset for the same reason, since only later paragraph
            // starts reset them.
            ResetBulletScalarParameters();
            // The font is tracked apart from _runSettings and only written back on insert or push.
            // Bold, italic and font switches therefore change this object only.
            _font = RunSettings.DefaultFont;
            ParseData(TokenReader.Parse(rtfData));
            // Parsing makes one run per text insert. Compacting afterwards is expected to join
            // neighbouring runs with equal settings.
            _document.CompactRuns();
            return _document;
        }

        protected override int AddList()
        {
            // The preset is None because the levels follow through AddLevel calls. The index
            // handed out here is the one that ChangeList refers to later.
            _document.ListSettingsCollection.AddList(ListPreset.None, out var index);
            return index;
        }

        protected override void AddLevel(int listIndex, FollowType follow, NumberingScheme numberingScheme, string numberingFormat, bool isBullet, int startNumber)
        {
            // Levels are appended in call order, so the n-th AddLevel for a list becomes level
            // n-1.
            var level = _document.ListSettingsCollection[listIndex].Levels.AddLevel();
            level.Follow = follow;
            level.StartNumber = startNumber;
            // The scheme comes first, since setting it puts the level into numbered mode.
            level.NumberingScheme = numberingScheme;
            level.IsBullet = isBullet;
            level.NumberingFormat = numberingFormat;
        }

        protected override void ChangePaperWidth(double width)
        {
            _document.Settings.LayoutWidth = width;
        }

        protected override void ChangeLeftMargin(double margin)
        {
            _document.Settings.Margins.Left = margin;
        }

        protected override void ChangeRightMargin(double margin)
        {
            _document.Settings.Margins.Right = margin;
        }

        protected override void ChangeTopMargin(double margin)
        {
            _document.Settings.Margins.Top = margin;
        }

        protected override void ChangeBottomMargin(double margin)
        {
            _document.Settings.Margins.Bottom = margin;
        }

        protected override void AddTabStop(double position, TabStopType type = TabStopType.Left)
        {
            _paragraph.Settings.TabStops.AddStop(position, type);
        }

        protected override void StartParagraph()
        {
            // Bullet size and font size pair up within one paragraph only. A half-filled pair from
            // the previous paragraph must not mix with this one's values.
            ResetBulletScalarParameters();
            // The new paragraph inherits the current paragraph and run settings, so list, indent
            // and tab settings carry over unless a reset arrives.
            _paragraph = _document.AddParagraph(_paragraph.Settings, _run.Settings);
            // AddParagraph creates its own first run, which must become the target for the next
            // text.
            _run = _paragraph.First(); // we need to reset the run because a new one is created
            _isRunUsed = false;
        }

        protected override void EndParagraph()
        {
            // if not a single character has been transmitted via InsertPlainText, ensure that at least an empty run is created
            if (!_isRunUsed) InsertPlainText(string.Empty);
        }

        protected override void ResetList()
        {
            _paragraph.Settings.ListIndex = -1;
        }

        protected override void ResetParagraphSettings()
        {
            _paragraph.AssignSettings(Constants.DefaultParagraphSettings);
        }

        protected override void ResetRunSettings()
        {
            _runSettings = Constants.DefaultRunSettings.Clone();
            _font = _runSettings.Font;
        }

        protected override void PopSettings()
        {
            // An unbalanced closing group is ignored rather than throwing on an empty stack.
            if (_runSettingsStack.Empty()) return;
            _runSettings = _runSettingsStack.Pop();
            // The popped settings carry the font saved at push time, so bold, italic or a font
            // switch inside the group end with it.
            _font = _runSettings.Font;
        }

        protected override void PushSettings()
        {
            // The font is stored into the settings before cloning, so the group's saved state
            // includes font changes made since the last insert.
            _runSettings.Font = _font;
            _runSettingsStack.Push(_runSettings.Clone());
        }

        protected override void SwitchFont(string name)
        {
            _font.PSName = name;
            _font.SystemFamilyName = name;
        }

        protected override void ChangeFontSize(int fontSize)
        {
            // Only the first font size after a paragraph start or a computed scalar counts toward
            // the bullet scalar. Later size changes in the same paragraph only affect the runs.
            if (!_fontSize.HasValue)
            {
                _fontSize = fontSize;
                TryCalculateBulletScalar();
            }
            _runSettings.CharacterSize = fontSize;
        }

        protected override void StartBold()
        {
            _font.Weight = FontWeights.Bold;
        }

        protected override void EndBold()
        {
            _font.Weight = FontWeights.Normal;
        }

        protected override void StartItalic()
        {
            _font.IsItalic = true;
        }

        protected override void EndItalic()
        {
            _font.IsItalic = false;
        }

        protected override void StartShadow()
        {
            // not supported yet
        }

        protected override void EndShadow()
        {
            // not supported yet
        }

        protected override void StartStrikethrough()
        {
            _runSettings.Strikethrough = true;
        }

        protected override void EndStrikethrough()
        {
            _runSettings.Strikethrough = false;
        }

        protected override void StartSuperscript(int level)
        {
            _runSettings.ScriptLevel = level;
        }

        protected override void StartSubscript(int level)
        {
            // Subscript is stored as a negative level and superscript as a positive one, with 0
            // for none. For example, subscript level 2 is stored as -2.
            _runSettings.ScriptLevel = -level;
        }

        protected override void EndScript()
        {
            _runSettings.ScriptLevel = 0;
        }

        protected override void ChangeList(int listIndex)
        {
            _paragraph.Settings.ListIndex = listIndex;
        }

        protected override void ChangeLevel(int levelIndex)
        {
            _paragraph.Settings.LevelIndex = levelIndex;
        }

        protected override void ChangeShadowBlurRadius(double radius)
        {
            // not supported yet
        }

        protected override void ChangeShadowColor(Color color)
        {
            // not supported yet
        }

        protected override void ChangeShadowOpacity(double opacity)
        {
            // not supported yet
        }

        protected override void ChangeShadowPosition(double x, double y)
        {
            // not supported yet
        }

        protected override void ChangeUnderline(BarType underline)
        {
            // Every underline kind other than None collapses to a plain on/off flag, so the bar
            // kind is lost.
            _runSettings.Underline = underline != BarType.None;
        }

        protected override void StartUnderlineColor(Color color)
        {
            _runSettings.UnderlineColor = color;
        }

        protected override void EndUnderlineColor()
        {
            _runSettings.UnderlineColor = default;
        }

        protected override void StartHighlightColor(Color color)
        {
            _runSettings.HighlightColor = color;
        }

        protected override void EndHighlightColor()
        {
            _runSettings.HighlightColor = default;
        }

        protected override void StartBackgroundColor(Color color)
        {
            // Background colour and highlight share one setting, and whichever arrives last wins.
            _runSettings.HighlightColor = color;
        }

        protected override void EndBackgroundColor()
        {
            _runSettings.HighlightColor = default;
        }

        protected override void ChangeAlignment(ParagraphAlignment alignment)
        {
            _paragraph.Settings.Alignment = alignment;
        }

        protected override void ChangeParagraphSpacing(bool isBefore, double spacing)
        {
            if (isBefore) _paragraph.Settings.BeforeParagraph = spacing;
            else _paragraph.Settings.AfterParagraph = spacing;
        }

        protected override void ChangeAdditionalLineSpacing(double spacing)
        {
            _paragraph.Settings.AdditionalLineSpacing = spacing;
        }

        protected override void ChangeLineSpacing(LineSpacingMode spacingMode, double spacing)
        {
            _paragraph.Settings.SpacingMode = spacingMode;
            _paragraph.Settings.LineSpacing = spacing;
        }

        protected override void ChangeCharacterSpacing(double spacing)
        {
            _runSettings.CharacterSpacing = spacing;
        }

        protected override void SetFillColor(Color color)
        {
            _runSettings.Fill = new SolidTextFill(color);
        }

        protected override void SetFirstLineIndent(double indent)
        {
            _paragraph.Settings.FirstLineIndent = indent;
        }

        protected override void SetLeftIndent(double indent)
        {
            _paragraph.Settings.LeftIndent = indent;
        }

        protected override void SetRightIndent(double indent)
        {
            _paragraph.Settings.RightIndent = indent;
        }

        protected override void SetStrikethroughColor(Color color)
        {
            // not supported yet
        }

        protected override void SetStrokeColor(Color color)
        {
            _runSettings.StrokeColor = color;
        }

        protected override void SetStrokeThickness(double thickness)
        {
            _runSettings.StrokeThickness = thickness;
        }

        protected override void SetBulletColor(Color color)
        {
            _paragraph.Settings.BulletColor = color;
        }

        protected override void SetBulletSize(int fontSize)
        {
            _bulletSize = fontSize;
            TryCalculateBulletScalar();
        }

        protected override void InsertPlainText(string text)
        {
            _runSettings.Font = _font;
            // when we get an empty run with just the "Double-click to edit" text, ignore that run and assume that it is empty
            text = text.Equals(DefaultPlaceholderText) ? string.Empty : text;
            // always replace the native run, if we already added something or it is not a normal run
            if (_isRunUsed || _run.RunType != RunType.Text)
            {
                // The settings are cloned so that later formatting changes do not reach runs that
                // were already inserted.
                _run = new TextRun(text, _runSettings.Clone());
                _paragraph.AddRun(_run);
            }
            // otherwise reuse the already created run
            else
            {
                _run.AssignSettings(_runSettings);
                ((TextRun)_run).Text = text;
                // Only this branch sets the flag, because later inserts already append a new run
                // regardless.
                _isRunUsed = true;
            }
        }

        protected override void InsertTab()
        {
            // Each tab becomes its own run with a count of 1. It also counts as use, so
            // EndParagraph will not add an empty text run.
            _runSettings.Font = _font;
            _paragraph.AddRun(new TabRun(1, _runSettings.Clone()));
            _isRunUsed = true;
        }

        private void TryCalculateBulletScalar()
        {
            // Both sizes are needed, and they may arrive in either order. For example, bullet size
            // 12 and font size 24 give a scalar of 0.5.
            if (!_bulletSize.HasValue || !_fontSize.HasValue) return;
            _paragraph.Settings.BulletScalar = _bulletSize.Value / _fontSize.Value;
            // Clearing both values after a calculation means the next pair needs two new values.
            ResetBulletScalarParameters();
        }

        private void ResetBulletScalarParameters()
        {
            _bulletSize = default;
            _fontSize = default;
        }
    }
}
