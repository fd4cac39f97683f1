using Pro.Text.RTF.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Pro.Text.RTF
{
	/// <summary>
	/// Base for writing a document as RTF, the mirror of <see cref="DocumentReader"/>. A derived
	/// class calls <see cref="PrepareWrite"/>, then the methods below in document order, each of
	/// which adds the token that the reader turns back into the same call, and finally
	/// <see cref="CompleteWrite"/>, which puts the header and the font, colour and list tables in
	/// front of the body and returns the RTF.
	/// </summary>
	public abstract class DocumentWriter
	{
		#region Fields

		private readonly List<string> _fonts = new List<string>();
		private readonly ColorTable _colorTable = new ColorTable();
		private readonly ListTable _listTable = new ListTable();
		private readonly List<IToken> _body = new List<IToken>();
		private bool _isParagraphStarted;

		#endregion

		#region Methods

		/// <summary>
		/// Clears the tables and the body, so that one writer can write several documents.
		/// </summary>
		protected void PrepareWrite()
		{
			_fonts.Clear();
			_colorTable.Clear();
			_listTable.Clear();
			_body.Clear();
			_isParagraphStarted = false;
		}

		/// <summary>
		/// Builds the root group (\rtf1\ansi, the font table, the colour table, the list and list
		/// override tables, \uc0, then the body) and returns it written as RTF.
		/// </summary>
		/// <returns>The RTF.</returns>
		protected string CompleteWrite()
		{
			var root = NewGroup(new DocumentVersion { Index = 1 }, new DefaultCharacterSet { DefaultSet = DefaultCharacterSet.CharacterSet.ANSI });

			// The reader starts with font 0 and throws without it, so a document that never
			// switched font (plain text) still gets the default one.
			if (_fonts.Count == 0)
				_fonts.Add(RunSettings.DefaultFont.PSName);

			// Characters outside ASCII are written without a fallback character. The reader reads
			// the font table with its own fallback count, so the table repeats \uc0.
			var fontTable = NewGroup(new Tokens.FontTable(), new UnicodeCharacterPlaceholder { CharacterCount = 0 });
			for (var i = 0; i < _fonts.Count; i++)
			{
				var font = NewGroup(new Tokens.Font { FontIndex = i }, new Tokens.FontFamily { Family = Tokens.FontFamily.FamilyType.Unknown });
				AddText(font.Tokens, _fonts[i]);
				font.Tokens.Add(new GroupDelimiter());
				fontTable.Tokens.Add(font);
			}
			root.Tokens.Add(fontTable);

			if (_colorTable.EntryCount > 0)
			{
				var colorTable = NewGroup(new Tokens.ColorTable());
				for (var i = 0; i < _colorTable.EntryCount; i++)
				{
					// Entry 0 is the default colour, which GetIndex never hands out. It is left
					// empty, as RTF's automatic colour, and the reader fills an empty entry with
					// the default colour. Alpha is not written: the reader reads every entry
					// opaque.
					if (i > 0)
					{
						var color = _colorTable.GetColor(i);
						colorTable.Tokens.Add(new ColorComponent { Component = ColorComponent.ComponentType.Red, Value = color.R });
						colorTable.Tokens.Add(new ColorComponent { Component = ColorComponent.ComponentType.Green, Value = color.G });
						colorTable.Tokens.Add(new ColorComponent { Component = ColorComponent.ComponentType.Blue, Value = color.B });
					}
					colorTable.Tokens.Add(new GroupDelimiter());
				}
				root.Tokens.Add(colorTable);
			}

			// The reader numbers its lists in the order of the list table, so the lists are
			// written in the order they were added. Each list's ID also serves as its \ls number.
			var lists = _listTable.ListData.OrderBy(l => l.ID).ToArray();
			if (lists.Any())
			{
				var listTable = NewGroup(new ExtendedMarker(), new Tokens.ListTable());
				var listOverrideTable = NewGroup(new ExtendedMarker(), new ListOverrideTable());
				foreach (var list in lists)
				{
					// The reader skips a list without \listhybrid.
					var listGroup = NewGroup(new Tokens.List(), new ListHybrid());
					listGroup.Tokens.AddRange(list.Levels.Select(CreateLevelGroup));
					listGroup.Tokens.Add(new ListID { ID = list.ID });
					listTable.Tokens.Add(listGroup);
					listOverrideTable.Tokens.Add(NewGroup(new ListOverride(), new ListID { ID = list.ID }, new ListOverrideCount { Count = 0 }, new ListIndex { Index = list.ID }));
				}
				root.Tokens.Add(listTable);
				root.Tokens.Add(listOverrideTable);
			}

			// \uc0 also stands before the body, whose characters outside ASCII have no fallback
			// character either.
			root.Tokens.Add(new UnicodeCharacterPlaceholder { CharacterCount = 0 });
			root.Tokens.AddRange(_body);

			return TokenWriter.WriteDocument(root);
		}

		/// <summary>
		/// Starts a paragraph. \par ends a paragraph and the reader starts a new one at each, so
		/// it is written before every paragraph except the first.
		/// </summary>
		protected void StartParagraph()
		{
			if (_isParagraphStarted)
				_body.Add(new ParagraphBreak());

			_isParagraphStarted = true;
		}

		/// <summary>
		/// Writes text as PlainText, with each character outside ASCII as \uN.
		/// </summary>
		protected void InsertPlainText(string text)
		{
			AddText(_body, text);
		}

		/// <summary>
		/// Writes one \tab for each tab.
		/// </summary>
		protected void InsertTabs(int count)
		{
			for (var i = 0; i < count; i++)
				_body.Add(new TabCharacter());
		}

		/// <summary>
		/// Adds a list to the list table (written by <see cref="CompleteWrite"/>).
		/// </summary>
		protected void AddList(int listIndex)
		{
			_listTable.AddList(listIndex);
		}

		/// <summary>
		/// Adds a level to a list of the list table (written by <see cref="CompleteWrite"/> as a
		/// \listlevel group).
		/// </summary>
		protected void AddLevel(int listIndex, FollowType follow, NumberingScheme numberingScheme, string numberingFormat, bool isBullet, int startNumber)
		{
			_listTable.AddLevel(listIndex, follow, numberingScheme, numberingFormat, isBullet, startNumber);
		}

		/// <summary>
		/// Writes \paperwN.
		/// </summary>
		protected void SetPaperWidth(double width)
		{
			_body.Add(new PaperWidth { Width = width });
		}

		/// <summary>
		/// Writes \marglN.
		/// </summary>
		protected void SetLeftMargin(double margin)
		{
			_body.Add(new Margin { Edge = Margin.MarginEdge.Left, Value = margin });
		}

		/// <summary>
		/// Writes \margrN.
		/// </summary>
		protected void SetRightMargin(double margin)
		{
			_body.Add(new Margin { Edge = Margin.MarginEdge.Right, Value = margin });
		}

		/// <summary>
		/// Writes \margtN.
		/// </summary>
		protected void SetTopMargin(double margin)
		{
			_body.Add(new Margin { Edge = Margin.MarginEdge.Top, Value = margin });
		}

		/// <summary>
		/// Writes \margbN.
		/// </summary>
		protected void SetBottomMargin(double margin)
		{
			_body.Add(new Margin { Edge = Margin.MarginEdge.Bottom, Value = margin });
		}

		/// <summary>
		/// Writes \pard.
		/// </summary>
		protected void ResetParagraphSettings()
		{
			_body.Add(new ParagraphReset());
		}

		/// <summary>
		/// Writes \txN, after \tqc, \tqr or \tqdec for a centre, right or decimal stop.
		/// </summary>
		protected void AddTabStop(double position, TabStopType type)
		{
			switch (type)
			{
				case TabStopType.Center:
					_body.Add(new TabStopCenter());
					break;

				case TabStopType.Right:
					_body.Add(new TabStopRight());
					break;

				case TabStopType.Decimal:
					_body.Add(new TabStopDecimal());
					break;
			}
			_body.Add(new Tokens.TabStop { Position = position });
		}

		/// <summary>
		/// Writes \lsN, N being the list's ID. Nothing is written for a list that was never added,
		/// since it has no override for the reader to look up.
		/// </summary>
		protected void ChangeList(int listIndex)
		{
			var list = _listTable.GetListData(listIndex);
			if (list != null)
				_body.Add(new ListIndex { Index = list.ID });
		}

		/// <summary>
		/// Writes \ilvlN.
		/// </summary>
		protected void ChangeLevel(int levelIndex)
		{
			_body.Add(new LevelIndex { Index = levelIndex });
		}

		/// <summary>
		/// Writes the {\listtext\cfN\fsN text} group. The reader takes only the bullet colour and
		/// size from it; \fs holds whole points, so the size is rounded.
		/// </summary>
		protected void SetListTextSettings(Color color, double size, string text)
		{
			var listText = NewGroup(new ListText(), new FillColor { ColorIndex = _colorTable.GetIndex(color) }, new FontSize { CharacterSize = (int)Math.Round(size) });
			AddText(listText.Tokens, text);
			_body.Add(listText);
		}

		/// <summary>
		/// Writes \liN.
		/// </summary>
		protected void SetLeftIndent(double indent)
		{
			_body.Add(new LeftIndent { Indentation = indent });
		}

		/// <summary>
		/// Writes \fiN.
		/// </summary>
		protected void SetFirstLineIndent(double indent)
		{
			_body.Add(new FirstLineIndent { Indentation = indent });
		}

		/// <summary>
		/// Writes \riN.
		/// </summary>
		protected void SetRightIndent(double indent)
		{
			_body.Add(new RightIndent { Indentation = indent });
		}

		/// <summary>
		/// Writes \ql, \qc, \qr or \qj.
		/// </summary>
		protected void ChangeAlignment(ParagraphAlignment alignment)
		{
			_body.Add(new Alignment { ParagraphAlignment = alignment });
		}

		/// <summary>
		/// Writes \sbN before or \saN after the paragraph.
		/// </summary>
		protected void ChangeParagraphSpacing(bool isBefore, double spacing)
		{
			_body.Add(new ParagraphSpacing { IsBefore = isBefore, Spacing = spacing });
		}

		/// <summary>
		/// Writes \slN\slmultM as the reader reads it: Absolute N as \sl-N\slmult0 (exactly N),
		/// Relative N as \slN\slmult0, and Multiple f as \slM\slmult1 with M the line height of f
		/// single lines (240 f twips).
		/// </summary>
		protected void ChangeLineSpacing(LineSpacingMode spacingMode, double spacing)
		{
			var lineSpacing = new LineSpacing { Spacing = spacing };
			var lineSpacingMode = new Tokens.LineSpacingMode { Mode = Tokens.LineSpacingMode.SpacingMode.Absolute };

			switch (spacingMode)
			{
				case LineSpacingMode.Absolute:
					lineSpacing.Spacing = -spacing;
					break;

				case LineSpacingMode.Multiple:
					// Rounded to whole twips here, since the token truncates, and f times 12 is
					// often a hair below the twip it stands for (1.4 would give 335 instead of 336).
					lineSpacing.Spacing = Math.Round(spacing * Constants.SingleLineSpacing * Constants.TwipMultiplier) / Constants.TwipMultiplier;
					lineSpacingMode.Mode = Tokens.LineSpacingMode.SpacingMode.Multiple;
					break;
			}

			_body.Add(lineSpacing);
			_body.Add(lineSpacingMode);
		}

		/// <summary>
		/// Writes \slleadingN.
		/// </summary>
		protected void ChangeAdditionalLineSpacing(double spacing)
		{
			_body.Add(new AdditionalLineSpacing { Spacing = spacing });
		}

		/// <summary>
		/// Writes \fN, N being the font's index in the font table; a name not yet in the table is
		/// added to it.
		/// </summary>
		protected void SwitchFont(string name)
		{
			var index = _fonts.IndexOf(name);
			if (index < 0)
			{
				index = _fonts.Count;
				_fonts.Add(name);
			}
			_body.Add(new Tokens.Font { FontIndex = index });
		}

		/// <summary>
		/// Writes \b.
		/// </summary>
		protected void StartBold()
		{
			_body.Add(new Bold { IsActive = true });
		}

		/// <summary>
		/// Writes \b0.
		/// </summary>
		protected void EndBold()
		{
			_body.Add(new Bold { IsActive = false });
		}

		/// <summary>
		/// Writes \i.
		/// </summary>
		protected void StartItalic()
		{
			_body.Add(new Italic { IsActive = true });
		}

		/// <summary>
		/// Writes \i0.
		/// </summary>
		protected void EndItalic()
		{
			_body.Add(new Italic { IsActive = false });
		}

		/// <summary>
		/// Writes \ul.
		/// </summary>
		protected void StartUnderline()
		{
			_body.Add(new Underline { UnderlineType = BarType.Solid });
		}

		/// <summary>
		/// Writes \ul0.
		/// </summary>
		protected void EndUnderline()
		{
			_body.Add(new Underline { UnderlineType = BarType.None });
		}

		/// <summary>
		/// Writes \strike.
		/// </summary>
		protected void StartStrikethrough()
		{
			_body.Add(new Strikethrough { IsActive = true });
		}

		/// <summary>
		/// Writes \strike0.
		/// </summary>
		protected void EndStrikethrough()
		{
			_body.Add(new Strikethrough { IsActive = false });
		}

		/// <summary>
		/// Writes \fsN (N in half points).
		/// </summary>
		protected void ChangeFontSize(int fontSize)
		{
			_body.Add(new FontSize { CharacterSize = fontSize });
		}

		/// <summary>
		/// Writes \expndN\expndtwN.
		/// </summary>
		protected void ChangeCharacterSpacing(double spacing)
		{
			_body.Add(new CharacterSpacing { Spacing = spacing });
		}

		/// <summary>
		/// Writes \cfN, N being the colour's index in the colour table.
		/// </summary>
		protected void SetFillColor(Color color)
		{
			_body.Add(new FillColor { ColorIndex = _colorTable.GetIndex(color) });
		}

		/// <summary>
		/// Writes \strokewidthN.
		/// </summary>
		protected void SetStrokeThickness(double thickness)
		{
			_body.Add(new StrokeThickness { Thickness = thickness });
		}

		/// <summary>
		/// Writes \strokecN, N being the colour's index in the colour table.
		/// </summary>
		protected void SetStrokeColor(Color color)
		{
			_body.Add(new StrokeColor { ColorIndex = _colorTable.GetIndex(color) });
		}

		/// <summary>
		/// Writes \super, or \superN for a level above 1.
		/// </summary>
		protected void StartSuperscript(int level)
		{
			_body.Add(new Superscript { Level = level });
		}

		/// <summary>
		/// Writes \sub, or \subN for a level above 1.
		/// </summary>
		protected void StartSubscript(int level)
		{
			_body.Add(new Subscript { Level = level });
		}

		/// <summary>
		/// Writes \nosupersub.
		/// </summary>
		protected void EndScript()
		{
			_body.Add(new ClearScript());
		}

		/// <summary>
		/// Writes \ulcN, N being the colour's index in the colour table (never 0).
		/// </summary>
		protected void StartUnderlineColor(Color color)
		{
			_body.Add(new UnderlineColor { ColorIndex = _colorTable.GetIndex(color) });
		}

		/// <summary>
		/// Writes \ulc0, which the reader reads as no underline colour.
		/// </summary>
		protected void EndUnderlineColor()
		{
			_body.Add(new UnderlineColor { ColorIndex = 0 });
		}

		/// <summary>
		/// Writes \highlightN, N being the colour's index in the colour table (never 0).
		/// </summary>
		protected void StartHighlightColor(Color color)
		{
			_body.Add(new HighlightColor { ColorIndex = _colorTable.GetIndex(color) });
		}

		/// <summary>
		/// Writes \highlight0, which the reader reads as no highlight.
		/// </summary>
		protected void EndHighlightColor()
		{
			_body.Add(new HighlightColor { ColorIndex = 0 });
		}

		/// <summary>
		/// Writes \cbN, N being the colour's index in the colour table (never 0).
		/// </summary>
		protected void StartBackgroundColor(Color color)
		{
			_body.Add(new BackgroundColor { ColorIndex = _colorTable.GetIndex(color) });
		}

		/// <summary>
		/// Writes \cb0, which the reader reads as no background colour.
		/// </summary>
		protected void EndBackgroundColor()
		{
			_body.Add(new BackgroundColor { ColorIndex = 0 });
		}

		/// <summary>
		/// Builds a \listlevel group. In the numbering format "{n}" stands where the number of
		/// level n goes; in RTF's level text the byte n stands there, the text starts with its
		/// length, and \levelnumbers gives the one-based position of each such byte. For example,
		/// "{0}." becomes {\leveltext\'02\'00.;}{\levelnumbers\'01;}.
		/// </summary>
		private static Group CreateLevelGroup(LevelData level)
		{
			var levelText = new List<IToken>();
			var levelNumbers = NewGroup(new LevelNumbers());
			var length = 0;

			// Split with a capture group gives the text between placeholders at even indices
			// and the placeholder numbers at odd ones.
			var parts = System.Text.RegularExpressions.Regex.Split(level.NumberingFormat, @"\{([0-9]+)\}");
			for (var i = 0; i < parts.Length; i++)
			{
				if (i % 2 == 0)
				{
					AddText(levelText, parts[i]);
					length += parts[i].Length;
				}
				else
				{
					levelText.Add(new HexCharacter { EncodedCharacter = byte.Parse(parts[i]) });
					levelNumbers.Tokens.Add(new HexCharacter { EncodedCharacter = (byte)++length });
				}
			}

			var levelTextGroup = NewGroup(new LevelText(), new HexCharacter { EncodedCharacter = (byte)length });
			levelTextGroup.Tokens.AddRange(levelText);
			levelTextGroup.Tokens.Add(new GroupDelimiter());
			levelNumbers.Tokens.Add(new GroupDelimiter());

			return NewGroup(new ListLevel(),
							new LevelNumberType { Numbering = level.NumberType },
							new LevelStartAt { StartingNumber = level.StartNumber },
							new LevelFollow { Follow = level.Follow },
							levelTextGroup,
							levelNumbers);
		}

		/// <summary>
		/// Adds text as PlainText tokens, with each character outside ASCII as its own \uN token.
		/// No fallback character follows it, as \uc0 says.
		/// </summary>
		private static void AddText(List<IToken> tokens, string text)
		{
			var start = 0;
			for (var i = 0; i <= text.Length; i++)
			{
				if (i < text.Length && text[i] < 128)
					continue;

				if (i > start)
					tokens.Add(new PlainText(text.Substring(start, i - start)));

				if (i < text.Length)
					tokens.Add(new UnicodeCharacter { Character = text[i] });

				start = i + 1;
			}
		}

		private static Group NewGroup(params IToken[] tokens)
		{
			var group = new Group();
			group.Tokens.AddRange(tokens);
			return group;
		}

		#endregion
	}
}
