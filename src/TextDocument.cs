using Pro.Localization;
using Pro.Common.Components;
using Pro.Common.Collections;
using Pro.Common.Components.Reversibility;
using Pro.Common.Mathematics;
using Pro.Common.Strings;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using Pro.Text.Runs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Pro.Text
{
	/// <summary>
	/// Represents a text document. This class serves as the core of Pro.Text.
	/// </summary>
	[DebuggerDisplay("{AllText}")]
	public class TextDocument : IEquatable<TextDocument>, IEnumerable<Paragraph>, ICloneable<TextDocument>
	{
		/// <summary>
		/// The collection of paragraphs in this document.
		/// </summary>
		private readonly ObservableCollection<Paragraph> _paragraphs = new ObservableCollection<Paragraph>();
		
		/// <summary>
		/// The settings of this document.
		/// </summary>
		private TextDocumentSettings _settings;
		
		/// <summary>
		/// The document attributes of this document.
		/// </summary>
		private TextDocumentAttributes _attributes;

		/// <summary>
		/// Retrieves whether or not this object is currently being deserialized.
		/// </summary>
		public bool IsDeserializing { get; private set; }

		/// <summary>
		/// The change level of this document. This value defines the nesting of changes made to the document, and is
		/// incremented and decremented in the start and end of each section when the document is being changed internally.
		/// </summary>
		private int _changeLevel;

		/// <summary>
		/// Specifies whether or not there are actual changes made to this document that needs to be reported in the
		/// OnDocumentChanged() method.
		/// </summary>
		private bool _hasActualChanges;

		/// <summary>
		/// The undo stack that stores all undo reversibility for this class and all descendant members.
		/// </summary>
		private UndoStack _undoStack;
		
		/// <summary>
		/// Gets or sets the settings of this document.
		/// </summary>
		public TextDocumentSettings Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				// The old settings are unsubscribed before replacement so a discarded settings
				// object no longer raises document changes.
				if (_settings != null)
				{
					Settings.SettingsChanged -= OnDocumentChanged;
				}

				_settings = value;

				if (_settings != null)
				{
					Settings.UndoStack = UndoStack;
					Settings.SettingsChanged += OnDocumentChanged;
				}

				OnDocumentChanged();
			}
		}

		/// <summary>
		/// Gets or sets the document attributes of this document.
		/// </summary>
		public TextDocumentAttributes Attributes
		{
			get
			{
				return _attributes;
			}
			set
			{
				// This always unsubscribes and then resubscribes below, so assigning an equal
				// value keeps exactly one handler.
				if (_attributes != null)
				{
					Attributes.SettingsChanged -= OnDocumentChanged;
				}

				// AttributesChanged is raised only when the value differs, but the undo stack is
				// rebound and a document change is reported on every assignment.
				if ( !Equals(_attributes, value))
				{
					_attributes = value;

					AttributesChanged?.Invoke();
				}
				
				if (_attributes != null)
				{
					Attributes.SetUndoStack(UndoStack);
					Attributes.SettingsChanged += OnDocumentChanged;
				}

				OnDocumentChanged();
			}
		}

		/// <summary>
		/// The collection of list id's, as well as list settings associated with each id that gets looked up
		/// in this document.
		/// </summary>
		private ListSettingsCollection _listSettingsCollection;
		
		/// <summary>
		/// Gets or sets the collection of list id's, as well as list settings associated with each id that gets looked
		/// up in this document.
		/// </summary>
		public ListSettingsCollection ListSettingsCollection
		{
			get
			{
				return _listSettingsCollection;
			}
			set
			{
				if (_listSettingsCollection != value)
				{
					if (_listSettingsCollection != null)
					{
						_listSettingsCollection.ListSettingsChanged -= OnListSettingsChanged;
					}
					_listSettingsCollection = value;
					if (_listSettingsCollection != null)
					{
						_listSettingsCollection.UndoStack = UndoStack;
						_listSettingsCollection.ListSettingsChanged += OnListSettingsChanged;
					}
				}
			}
		}

		/// <summary>
		/// Gets the entire range of this document.
		/// </summary>
		public Range EntireRange
		{
			get
			{
				return new Range(0, LastCharacterIndex);
			}
		}

		/// <summary>
		/// Gets all the text in this document.
		/// </summary>
		public string AllText
		{
			get
			{
				return GetText(EntireRange);
			}
		}

		/// <summary>
		/// Retrieves whether or not this document has text.
		/// </summary>
		public bool HasText
		{
			get
			{
				return !string.IsNullOrEmpty(AllText);
			}
		}

		/// <summary>
		/// Gets the number of paragraphs contained in this document.
		/// </summary>
		public int ParagraphCount
		{
			get
			{
				return _paragraphs.Count;
			}
		}

		/// <summary>
		/// Gets the paragraph at the specified index.
		/// </summary>
		/// <param name="index">
		/// The index.
		/// </param>
		/// <returns>
		/// The paragraph at the specified index.
		/// </returns>
		public Paragraph this[int index]
		{
			get
			{
				return _paragraphs[index];
			}
		}
		
		/// <summary>
		/// Gets the last index in this document, i.e. the index of the last character in the last paragraph.
		/// </summary>
		public int LastCharacterIndex
		{
			get
			{
				// Each paragraph counts its text plus one delimiter position, and the last
				// delimiter is not counted. For paragraphs "ab" and "c" this gives (2+1)+(1+1)-1 =
				// 4. Indices 0–1 are "ab", 2 is the delimiter, 3 is "c", and 4 is the end. An
				// empty document with one empty paragraph gives 0.
				return _paragraphs.CountMany(x => x.TextLength + 1) - 1;
			}
		}

		/// <summary>
		/// Gets or sets the undo stack that stores all undo reversibility for this class and all descendant members.
		/// </summary>
		public UndoStack UndoStack
		{
			get
			{
				return _undoStack;
			}
			set
			{
				// All of these must already be set, since the undo stack is pushed down to
				// settings, lists, every paragraph and attributes. Assigning null detaches them
				// all.
				_undoStack = Settings.UndoStack = ListSettingsCollection.UndoStack = value;
				_paragraphs.ForEach(p => p.UndoStack = value);
				_attributes.SetUndoStack(value);
			}
		}

		public event Action<TextDocument> DocumentChanged;
		public event Action AttributesChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextDocument"/> class by using empty settings, list
		/// settings and document attributes, containing a single empty paragraph.
		/// </summary>
		public TextDocument()
			: this(true)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="TextDocument"/> class by using the provided settings, list
		/// settings and document attributes.
		/// <para/>
		/// If the supplied settings, lists or attributes are null, empty instances of each will be used instead.
		/// </summary>
		/// <param name="insertDefaultParagraph">
		/// A value indicating whether or not to automatically insert an empty paragraph into this document.
		/// </param>
		/// <param name="settings">
		/// The settings.
		/// </param>
		/// <param name="listSettingsCollection">
		/// The list settings.
		/// </param>
		/// <param name="attributes">
		/// The document attributes.
		/// </param>
		private TextDocument(
			bool insertDefaultParagraph,
			TextDocumentSettings settings = null,
			ListSettingsCollection listSettingsCollection = null,
			TextDocumentAttributes attributes = null)
		{
			// Attributes must be assigned first: the setters below report a change, and the
			// derivation reads Attributes. No paragraphs exist yet, so nothing is derived from
			// them.
			Attributes = attributes ?? new TextDocumentAttributes(UndoStack);
			Settings = settings ?? new TextDocumentSettings();
			ListSettingsCollection = listSettingsCollection ?? new ListSettingsCollection();

			// Paragraph change subscriptions follow the collection, so removed paragraphs stop
			// reporting and inserted ones start reporting.
			_paragraphs.CollectionChanged += (s, e) =>
			{
				e.OldItems?.OfType<Paragraph>().ForEach(p => p.ParagraphChanged -= OnParagraphChanged);
				e.NewItems?.OfType<Paragraph>().ForEach(p => p.ParagraphChanged += OnParagraphChanged);

				OnDocumentChanged(true);
			};
			
			if (insertDefaultParagraph)
			{
				// This takes the out-of-range branch of InsertParagraph and appends one empty
				// paragraph with one empty run.
				InsertParagraph(0);
			}
		}

		/// <summary>
		/// Retrieves the hashcode for this object, consisting of the combined hashcodes of all paragraphs and
		/// their entire content.
		/// </summary>
		/// <returns>
		/// The hashcode for this object.
		/// </returns>
		public override int GetHashCode()
		{
			// The value is worked out on each call, so it follows every edit.
			return HashCodeHelper.GenerateHashCode(new IEnumerable[] { _paragraphs, ListSettingsCollection }, Settings);
		}

		/// <summary>
		/// Determines whether or not this object and the specified object is the same.
		/// </summary>
		/// <param name="obj">
		/// The object to compare this object to.
		/// </param>
		/// <returns>
		/// <c>true</c> if the specified object is the same instance as or has equal value as this instance,
		/// <c>false</c> if the specified object is null or not equal to this instance.
		/// </returns>
		public override bool Equals(object obj)
		{
			return obj is TextDocument && Equals(obj as TextDocument);
		}

		/// <summary>
		/// Determines whether or not this object and the specified document is the same.
		/// </summary>
		/// <param name="other">
		/// The document to compare this object to.
		/// </param>
		/// <returns>
		/// <c>true</c> if the specified document is the same instance as or has equal value as this instance,
		/// <c>false</c> if the specified document is not equal to this instance.
		/// </returns>
		public bool Equals(TextDocument other)
		{
			// This assumes other is non-null. Null checks come from Equals(object) and the
			// operators.
			return _paragraphs.Count == other._paragraphs.Count &&
				Settings == other.Settings &&
				_paragraphs.ContentsMatchExactly(other._paragraphs) &&
				ListSettingsCollection.ContentsMatchExactly(other.ListSettingsCollection);
		}
		#region IEnumerable<Paragraph> & IEnumerable
		/// <summary>
		/// Retrieves an enumerator of all paragraphs contained in this document.
		/// </summary>
		/// <returns>
		/// An enumerator object.
		/// </returns>
		public IEnumerator<Paragraph> GetEnumerator()
		{
			return _paragraphs.GetEnumerator();
		}

		/// <summary>
		/// Retrieves an enumerator of all paragraphs contained in this document.
		/// </summary>
		/// <returns>
		/// An enumerator object.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Clears this document of all content.
		/// </summary>
		public void Clear()
		{
			// At least one paragraph is always kept: the first is emptied and the rest are
			// removed.
			_paragraphs[0].Clear();
			_paragraphs.RemoveAtRange(1, _paragraphs.Count - 1);
		}

		/// <summary>
		/// Retrieves the run settings that are active at the specified character index, looking behind at the
		/// preceding run only if <paramref name="ranges"/> contain no selection.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index from which the run settings are retrieved.
		/// </param>
		/// <param name="ranges"> The specific ranges to retreive from. </param>
		/// <returns>
		/// The run settings object, or null if not specified anywhere.
		/// </returns>
		public RunSettings GetActiveRunSettings(int characterIndex, Range[] ranges)
		{
			// A selection turns off look-behind, so formatting is read from the run at the
			// selection start rather than the run before it.
			return GetActiveRunSettings(characterIndex, !ranges.ContainsSelection());
		}

		/// <summary>
		/// Retrieves the run settings that are active at the specified character index.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index from which the run settings are retrieved.
		/// </param>
		/// <param name="lookBehind">
		/// A value indicating whether or not to look behind at the preceding run settings if
		/// <paramref name="characterIndex"/> is at the start of a run.
		/// </param>
		/// <returns>
		/// The run settings object, or null if not specified anywhere.
		/// </returns>
		public RunSettings GetActiveRunSettings(int characterIndex, bool lookBehind = true)
		{
			Paragraph paragraph = FindParagraph(ref characterIndex);
			return FindRun(paragraph, ref characterIndex, lookBehind)?.Settings;
		}

		/// <summary>
		/// Adds a new paragraph to this document, to the end of the document. If
		/// <paramref name="paragraphSettings"/> is null, default paragraph settings will be used instead.
		/// </summary>
		/// <param name="paragraphSettings">
		/// The paragraph settings to use for this paragraph.
		/// </param>
		/// <param name="runSettings">
		/// The run settings to use for the initial empty run in this paragraph.
		/// </param>
		/// <returns>
		/// The added paragraph.
		/// </returns>
		public Paragraph AddParagraph(ParagraphSettings paragraphSettings = null, RunSettings runSettings = null)
		{
			StartChange();
			
			paragraphSettings = (paragraphSettings != null) ? paragraphSettings.Clone() : new ParagraphSettings();
			runSettings = (runSettings != null) ? runSettings.Clone() : new RunSettings();

			Paragraph paragraph = new Paragraph(paragraphSettings);
			paragraph.AddRun(new TextRun(string.Empty, runSettings));

			AddParagraph(paragraph);

			FinishChange();

			return paragraph;
		}

		/// <summary>
		/// Inserts a new paragraph to this document at the specified character position. If
		/// <paramref name="paragraphSettings"/> is null, the settings from the split paragraph will be used instead.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index from which the previous paragraph is split, and to start the new paragraph.
		/// </param>
		/// <param name="paragraphSettings">
		/// The paragraph settings to use for this paragraph.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		public int InsertParagraph(int characterIndex, ParagraphSettings paragraphSettings = null)
		{
			StartChange();

			int returnIndex = characterIndex;
			int currentIndex = characterIndex;
			Paragraph paragraph = FindParagraph(ref currentIndex);

			if (paragraph != null)
			{
				// The local index is clamped to the paragraph's text length, so an index at the
				// delimiter splits off an empty tail. New settings are cloned, either from the
				// argument or from the paragraph being split.
				Paragraph newParagraph = SplitParagraph(
					paragraph,
					Math.Min(currentIndex, paragraph.TextLength),
					paragraphSettings?.Clone() ?? paragraph.Settings.Clone());

				// The caret moves past the new delimiter only when an existing paragraph was
				// split, not when a paragraph is appended.
				returnIndex++;

				int index = GetParagraphIndex(paragraph) + 1;
				InsertParagraph(index, newParagraph);
			}
			else
			{
				// This branch is taken when the index lies outside the document, including in the
				// constructor where there are no paragraphs yet. A fresh paragraph with one empty
				// run is appended.
				Paragraph createdParagraph = new Paragraph(paragraphSettings?.Clone() ?? new ParagraphSettings());
				TextRun createdRun = new TextRun(string.Empty, new RunSettings());
				createdParagraph.AddRun(createdRun);

				AddParagraph(createdParagraph);
			}

			FinishChange();

			return returnIndex;
		}

		/// <summary>
		/// Inserts a specified text to this document at the specified character position. The <paramref name="text"/>
		/// can contain paragraph characters ('\n'), which will result in adding new paragraphs to this document.
		/// <para/>
		/// If <paramref name="settings"/> is null, the settings from the run preceding it will be used instead.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index to start insertion.
		/// </param>
		/// <param name="text">
		/// The text.
		/// </param>
		/// <param name="settings">
		/// The run settings for the run.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		public int InsertTextAndParagraphs(int characterIndex, string text, RunSettings settings = null)
		{
			UndoStack?
				.BeginCommit(UndoActionTypes.Text.ToAction());

			StartChange();

			int returnIndex = characterIndex;
			// StringSplitOptions.None keeps empty entries, so consecutive line breaks produce
			// empty paragraphs. "a\n\nb" gives three lines and two paragraph insertions.
			string[] lines = text.Split(LineBreaks.All, StringSplitOptions.None);
			
			for (int i = 0; i < lines.Length; i++)
			{
				returnIndex = InsertTextAndTabs(returnIndex, lines[i], settings);

				// A paragraph break is inserted between lines only, never after the last one, so
				// text ending in a line break still ends with an empty paragraph.
				if (i + 1 < lines.Length)
				{
					returnIndex = InsertParagraph(returnIndex);
				}
			}

			FinishChange();

			UndoStack?.EndCommit();

			return returnIndex;
		}

		/// <summary>
		/// Inserts a specified text to this document at the specified character position. The <paramref name="text"/>
		/// can contain tab characters ('\t'), which will result in a new tab run being added.
		/// <para/>
		/// If <paramref name="settings"/> is null, the settings from the run preceding it will be used instead.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index to start insertion.
		/// </param>
		/// <param name="text">
		/// The text.
		/// </param>
		/// <param name="settings">
		/// The run settings for the run.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		public int InsertTextAndTabs(int characterIndex, string text, RunSettings settings = null)
		{
			StartChange();

			int returnIndex = characterIndex;
			// Splitting on '\t' turns each tab into a separate TabRun of one tab. "a\t\tb" gives
			// runs a, tab, empty text, tab, b, and the empty text run is removed by compacting.
			string[] lines = text.Split('\t');

			for (int i = 0; i < lines.Length; i++)
			{
				returnIndex = InsertText(returnIndex, lines[i], settings);

				if (i + 1 < lines.Length)
				{
					returnIndex = InsertTabs(returnIndex, 1, settings);
				}
			}

			FinishChange();

			return returnIndex;
		}

		/// <summary>
		/// Inserts a specified text to this document at the specified character position.
		/// <para/>
		/// If <paramref name="settings"/> is null, the settings from the run preceding it will be used instead.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index to start insertion.
		/// </param>
		/// <param name="text">
		/// The text.
		/// </param>
		/// <param name="settings">
		/// The run settings for the run.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		public int InsertText(int characterIndex, string text, RunSettings settings = null)
		{
			return InsertRun(
				characterIndex,
				newSettings => new TextRun(text, newSettings),
				settings);
		}

		/// <summary>
		/// Inserts a specified number of tabs to this document at the specified character position.
		/// <para/>
		/// If <paramref name="settings"/> is null, the settings from the run preceding it will be used instead.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index to start insertion.
		/// </param>
		/// <param name="settings">
		/// The run settings for the run.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		public int InsertTabs(int characterIndex, int tabCount, RunSettings settings = null)
		{
			return InsertRun(
				characterIndex,
				newSettings => new TabRun(tabCount, newSettings),
				settings);
		}

		/// <summary>
		/// Inserts a specified document to this document at the specified character position.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index to start insertion.
		/// </param>
		/// <param name="other">
		/// The source document.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		public int InsertDocument(int characterIndex, TextDocument other)
		{
			// A source with no text is ignored entirely, even if its paragraphs carry formatting.
			if (!other.HasText)
			{
				return characterIndex;
			}

			UndoStack?
				.BeginCommit(UndoActionTypes.Text.ToAction());

			StartChange();

			int returnIndex = characterIndex;
			int currentIndex = characterIndex;
			Paragraph currentParagraph = FindParagraph(ref currentIndex);

			// The current paragraph counts as holding text if it is non-empty, so a paragraph of
			// only whitespace still counts as having text.
			bool currentParagraphHasText = currentParagraph != null && (!string.IsNullOrEmpty(currentParagraph.AllText) || !string.IsNullOrWhiteSpace(currentParagraph.AllText));

			for (int i = 0; i < other._paragraphs.Count; i++)
			{
				ParagraphSettings clonedParagraphSettings = other._paragraphs[i].Settings.Clone();
				
				// A source list index refers to the source's list collection. It is remapped to an
				// equal entry already in this document, or to a newly added clone, so the
				// paragraph keeps the same list formatting.
				int sourceListIndex = clonedParagraphSettings.ListIndex;
				if (sourceListIndex >= 0 && other.ListSettingsCollection.Count > 0 && sourceListIndex < other.ListSettingsCollection.Count)
				{
					ListSettings settings = other.ListSettingsCollection[sourceListIndex];
					if (ListSettingsCollection.Contains(settings))
					{
						clonedParagraphSettings.ListIndex = ListSettingsCollection.IndexOf(settings);
					}
					else
					{
						ListSettingsCollection.AddList(settings.Clone(), out int createdID);
						clonedParagraphSettings.ListIndex = createdID;
					}
				}

				// When inserting into an empty paragraph, that paragraph takes on the formatting
				// of the first source paragraph instead of keeping its own.
				if (i == 0 && currentParagraph != null && !currentParagraphHasText)
				{
					currentParagraph.AssignSettings(clonedParagraphSettings);
				}

				// A paragraph break goes before each source paragraph but the first, with that
				// paragraph's own settings after its list index has been remapped.
				if (i > 0)
				{
					returnIndex = InsertParagraph(returnIndex, clonedParagraphSettings);
				}

				foreach (RunBase run in other._paragraphs[i])
				{
					// Each source run is inserted as a copy with cloned settings, so this document's
					// later edits do not reach the source.
					returnIndex = InsertRun(returnIndex, _ => run.Clone(), run.Settings);
				}
			}

			FinishChange();

			UndoStack?.EndCommit();

			return returnIndex;
		}

		#region List formatting
		/// <summary>
		/// Increases or decreases the indent in all list items in the specified ranges by one.
		/// The list item will not be de-indented past the first level.
		/// </summary>
		/// <param name="ranges"> The ranges. </param>
		/// <param name="increase">
		/// Whether to increase or decrease the indentation by one.
		/// </param>
		public void IndentList(Range[] ranges, bool increase)
		{
			if (ranges.IsEmpty())
			{
				return;
			}

			StartChange();
			ranges.ForEach(r => IndentList(r, increase));
			FinishChange();
		}

		/// <summary>
		/// Increases or decreases the indent in all list items in the specified range by one.
		/// The list item will not be de-indented past the first level.
		/// </summary>
		/// <param name="range"> The range. </param>
		/// <param name="increase">
		/// Whether to increase or decrease the indentation by one.
		/// </param>
		public void IndentList(Range range, bool increase)
		{
			StartChange();
			IterateParagraphs(range, paragraph =>
			{
				ParagraphSettings settings = paragraph.Settings;
				// Paragraphs outside a list are skipped, and a list item at level 0 is never moved
				// further out.
				if (!settings.IsPartOfList ||
				    !increase && settings.LevelIndex == 0)
				{
					return;
				}

				TabStopCollection tabStops = settings.TabStops;
				// This is the position of the first line's start, and the tab stops are searched
				// from it. indentChange is a signed distance, not an absolute position. For
				// example, at 20 with stops every 36, increasing gives 36 - 20 = 16 added to
				// LeftIndent.
				double currentPosition = settings.LeftIndent + settings.FirstLineIndent;
				double indentChange = (increase ? tabStops.FindNextStopPosition(currentPosition, out TabStopType _, true) : tabStops.FindPreviousStopPosition(currentPosition, out TabStopType _, true)) - currentPosition;

				if (increase)
				{
					settings.LevelIndex++;
					settings.LeftIndent += indentChange;
				}
				else if (!increase && settings.LevelIndex > 0)
				{
					settings.LevelIndex--;
					settings.LeftIndent += indentChange;
				}
			});
			FinishChange();
		}

		/// <summary>
		/// Removes the list from the paragraph at the specified index. No operation takes place if the paragraph
		/// is not part of a list.
		/// </summary>
		/// <param name="characterIndex">
		/// The paragraph index.
		/// </param>
		public void RemoveList(int characterIndex)
		{
			if (!IsPartOfList(characterIndex))
			{
				return;
			}

			StartChange();

			// The list is detached by setting both indices to -1. Indentation is left as it is.
			ParagraphSettings settings = FindParagraph(ref characterIndex).Settings;
			settings.LevelIndex = -1;
			settings.ListIndex = -1;

			FinishChange();
		}
		#endregion

		#region Text mutation
		/// <summary>
		/// Removes a single character from this document at the specified position.
		/// </summary>
		/// <param name="characterIndex">
		/// The index of the character to remove.
		/// </param>
		public void RemoveCharacter(int characterIndex)
		{
			UndoStack?.BeginCommit(UndoActionTypes.Text.ToAction());
			StartChange();

			int indexCopy = characterIndex;
			Paragraph paragraph = FindParagraph(ref indexCopy);
			// The early return must still close both the change level and the undo commit opened
			// above, or later changes would never be reported.
			if (paragraph == null)
			{
				FinishChange();
				UndoStack?.EndCommit();
				return;
			}

			// With lookBehind false, a local index equal to the paragraph length finds no run.
			// That null is how the paragraph delimiter is recognised below.
			RunBase run = FindRun(paragraph, ref indexCopy, false);

			// If a run is found, remove the character from it.
			if (run != null)
			{
				run.RemoveCharacter(indexCopy);
			}
			else
			{
				// If the run is not found, the character is the paragraph delimiter and the paragraphs needs
				// to be merged.
				// Move all runs from the next paragraph into this one, and delete the next paragraph afterwards.
				int nextIndex = characterIndex + 1;
				Paragraph nextParagraph = FindParagraph(ref nextIndex);

				if (nextParagraph != null)
				{
					// Merging paragraphs moves every run of the next paragraph onto the end of
					// this one before the next paragraph is removed. The settings of the first
					// paragraph win.
					nextParagraph.ForEach(paragraph.AddRun);
					RemoveParagraph(GetParagraphIndex(nextParagraph));
				}
			}

			// After a merge or removal, empty runs and equal-formatted neighbours are compacted.
			// Every paragraph keeps at least one run.
			CompactRuns();
			FinishChange();
			UndoStack?.EndCommit();
		}

		/// <summary>
		/// Removes characters specified by the given range from this document at the specified position.
		/// </summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <returns>
		/// The start index of the removed range.
		/// </returns>
		public int RemoveCharacters(Range range)
		{
			return RemoveCharacters(range.MakeArray());
		}

		/// <summary>
		/// Removes characters specified by the given ranges from this document at the specified position.
		/// </summary>
		/// <param name="ranges">
		/// The ranges.
		/// </param>
		/// <returns>
		/// The start index of the first removed range.
		/// </returns>
		public int RemoveCharacters(Range[] ranges)
		{
			UndoStack?.BeginCommit(UndoActionTypes.Text.ToAction());
			StartChange();

			// Ranges are compacted and removed from the last to the first, so removing a later
			// range never shifts the start of one still pending. Each character is removed at
			// remove.Start, repeated (End - Start) times, because every removal shifts the rest
			// left.
			foreach (Range removalRange in ranges.Compact().Sort().Reverse())
			{
				// Range.All is a sentinel value, not real indices, so it is expanded to the actual
				// document extent before use.
				Range remove = removalRange == Range.All ? EntireRange : removalRange;
				for (int i = remove.Start; i < remove.End; i++)
				{
					RemoveCharacter(remove.Start);
				}
			}

			FinishChange();
			// canMerge lets consecutive removals coalesce into one undo step. The nested
			// RemoveCharacter commits are gathered under this outer commit.
			UndoStack?.EndCommit(canMerge: true);

			// The returned index is taken from the ranges as given, not from the compacted ones.
			return ranges.FirstIndex();
		}

		/// <summary>
		/// Resets the left indenting of the paragraph at the specified character position.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index of the paragraph to reset to default left indent.
		/// </param>
		public void ResetLeftIndenting(int characterIndex)
		{
			StartChange();
			
			// Only LeftIndent and FirstLineIndent are reset. An index outside the document makes
			// FindParagraph return null.
			ParagraphSettings settings = FindParagraph(ref characterIndex).Settings;
			settings.LeftIndent = 0.0;
			settings.FirstLineIndent = 0.0;

			FinishChange();
		}
		#endregion

		#region Text finders
		/// <summary>
		/// Retrieves the text from this document within the specified range.
		/// </summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <returns>
		/// The string containing the text.
		/// </returns>
		public string GetText(Range range)
		{
			// The range is clamped to 0..LastCharacterIndex, so an oversized end simply stops at
			// the document end.
			ClampRange(range, out int start, out int end);

			string result = string.Empty;

			for (int actualIndex = start; actualIndex < end;)
			{
				int innerSearchIndex = actualIndex;
				Paragraph para = FindParagraph(ref innerSearchIndex);
				int paraTextLength = para.TextLength;

				// A local index equal to the paragraph length is that paragraph's delimiter, which
				// is emitted as a single "\n" regardless of the line-break kind originally
				// inserted.
				if (innerSearchIndex == paraTextLength)
				{
					result += "\n";
					actualIndex++;
				}
				else
				{
					// This copies at most up to the end of the current paragraph, so the next pass
					// lands on its delimiter.
					int substringLength = Math.Min(end - actualIndex, paraTextLength - innerSearchIndex);
					result += para.AllText.Substring(innerSearchIndex, substringLength);
					actualIndex += substringLength;
				}
			}

			return result;
		}

		/// <summary>
		/// Finds a word in this document from the specified character index.
		/// <para/>
		/// If the specified character index in the middle of, or at the end of a word, the start index of
		/// that word is found, and its end is found by traversing until a whitespace character is encountered.
		/// If the specified character index in the middle of, or at the end of a whitespace character sequence,
		/// the start index of that character sequence is found, and its end is found by traversing until a
		/// non-whitespace character is encountered.
		/// <para/>
		/// If nothing is found before or after, the start/end of this document is used instead.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index from which the search should be made.
		/// </param>
		/// <returns>
		/// The word range.
		/// </returns>
		public Range FindWord(int characterIndex)
		{
			// The clamp upper bound is LastCharacterIndex - 1 so that allText[characterIndex]
			// stays in range. A -1 result means the document has no characters to inspect.
			characterIndex = characterIndex.Clamp(0, LastCharacterIndex - 1);

			if (characterIndex == -1)
			{
				return Range.Empty;
			}

			string allText = AllText;

			// The search stops at the first character of the opposite class. Starting on a letter
			// finds the surrounding word; starting on whitespace finds the surrounding whitespace
			// run.
			Predicate<char> predicate = !char.IsWhiteSpace(allText[characterIndex]) ? (Predicate<char>)char.IsWhiteSpace : c => !char.IsWhiteSpace(c);

			int prevIndex = allText.FindLastIndex(predicate, characterIndex);
			int nextIndex = allText.FindIndex(predicate, characterIndex);

			// The end index is exclusive: nextIndex is the first character of the opposite class.
			// When no such character exists before or after, the document bounds are used.
			return new Range((prevIndex == -1 ? 0 : prevIndex + 1), (nextIndex == -1 ? LastCharacterIndex : nextIndex));
		}

		/// <summary>
		/// Finds the next word end from the specified character index.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index from which the search should be made.
		/// </param>
		/// <returns>
		/// The character index where the word ends.
		/// </returns>
		public int FindWordEnd(int characterIndex)
		{
			characterIndex = characterIndex.Clamp(0, LastCharacterIndex - 1);

			// Special cases that just finds the start and end index depending on the predicate
			if (characterIndex < 0)
			{
				return 0;
			}

			// At the last inspectable character there is no next character to read, so the
			// document end is returned.
			if (characterIndex == LastCharacterIndex - 1)
			{
				return LastCharacterIndex;
			}

			string text = AllText;
			int findNextWhiteSpace(int index) => text.FindIndex(char.IsWhiteSpace, index);
			int findNextText(int index) => text.FindIndex(d => !char.IsWhiteSpace(d), index);
			int validIndex(int index) => index >= 0 ? index : LastCharacterIndex;

			char curChar = text[characterIndex];
			char nextChar = text[characterIndex + 1];

			// General case, when the character and the next one both are non-whitespace,
			// the end of the sequence is found and returned.
			if (!char.IsWhiteSpace(curChar) && !char.IsWhiteSpace(nextChar))
			{
				// Inside a word, the end is the next whitespace at or after the index. If there is
				// none, the word runs to the document end.
				return validIndex(findNextWhiteSpace(characterIndex));
			}

			// The slowest parts of the following is the index searching for the next whitespace,
			// as the next word end may be the very end of the document.

			// When a whitespace, the next word is searched for and added to the index, and then the
			// whitespace is searched for.
			characterIndex = findNextText(characterIndex);
			return validIndex(findNextWhiteSpace(characterIndex));
		}

		/// <summary>
		/// Finds the previous word start from the specified character index.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index from which the search should be made.
		/// </param>
		/// <returns>
		/// The character index where the word starts.
		/// </returns>
		public int FindWordStart(int characterIndex)
		{
			characterIndex = characterIndex.Clamp(0, LastCharacterIndex - 1);

			// Special cases that just finds the start index depending on the predicate
			if (characterIndex <= 0)
			{
				return 0;
			}

			string text = AllText;
			int findPrecedingWhiteSpace(int index) => text.FindLastIndex(char.IsWhiteSpace, index);
			int findPrecedingText(int index) => text.FindLastIndex(c => !char.IsWhiteSpace(c), index);

			char curChar = text[characterIndex];
			char prevChar = text[characterIndex - 1];

			// General case, when the character and the previous one both are non-whitespace,
			// the start of the sequence is found and returned.
			if (!char.IsWhiteSpace(prevChar) && !char.IsWhiteSpace(curChar))
			{
				// Inside a word, the start is one past the nearest preceding whitespace. For "ab
				// cd" at index 4, that whitespace is at 2, so the start is 3.
				return Math.Max(0, findPrecedingWhiteSpace(characterIndex) + 1);
			}

			// The slowest parts of the following is the index searching for the previous whitespace,
			// as the start may be the very start of the document.

			// When searching for the next text character, the previous whitespace is searched for and added to the index,
			// and then the nearest character is searched for.
			characterIndex = findPrecedingText(characterIndex - 1);
			return Math.Max(0, findPrecedingWhiteSpace(characterIndex) + 1);
		}

		/// <summary>
		/// Determines whether or not the specified character index is the first text position in a paragraph,
		/// i.e. the first character of the paragraph.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index.
		/// </param>
		/// <returns>
		/// <c>true</c> if the character index is the first character in a paragraph, <c>false</c> if
		/// the specified index is outside of this document.
		/// </returns>
		public bool IsParagraphStart(int characterIndex)
		{
			// FindParagraph rewrites characterIndex, so the final test compares the
			// paragraph-local index with 0.
			return characterIndex >= 0 && FindParagraph(ref characterIndex) != null && characterIndex == 0;
		}

		/// <summary>
		/// Determines whether or not the specified character index is part of a list.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index.
		/// </param>
		/// <returns>
		/// <c>true</c> if the character index is part of a list, <c>false</c> if
		/// the specified index is outside of this document or not part of a list.
		/// </returns>
		public bool IsPartOfList(int characterIndex)
		{
			if (characterIndex < 0)
			{
				return false;
			}

			return FindParagraph(ref characterIndex)?.Settings?.IsPartOfList == true;
		}

		/// <summary>
		/// Determines whether or not the specified character index is part of a paragraph that is left indented.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index.
		/// </param>
		/// <returns>
		/// <c>true</c> if the character index is part of a paragraph that is left indented, <c>false</c> if
		/// the specified index is outside of this document or not part of a left indented paragraph.
		/// </returns>
		public bool IsParagraphLeftIndented(int characterIndex)
		{
			if (characterIndex < 0)
			{
				return false;
			}

			ParagraphSettings settings = FindParagraph(ref characterIndex)?.Settings;

			return settings != null && (settings.LeftIndent != 0.0 || settings.FirstLineIndent != 0.0);
		}

		/// <summary>
		/// Determines whether or not the specified character index is part of a paragraph that is empty.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index.
		/// </param>
		/// <returns>
		/// <c>true</c> if the character index is part of a paragraph that is empty, or if
		/// the specified index is outside of this document.
		/// </returns>
		public bool IsParagraphEmpty(int characterIndex)
		{
			if (characterIndex < 0)
			{
				return true;
			}

			Paragraph paragraph = FindParagraph(ref characterIndex);

			return paragraph == null || paragraph.TextLength == 0;
		}
		#endregion

		#region Trimming
		/// <summary>
		/// Trims this document of all leading and trailing whitespaces.
		/// </summary>
		public void Trim()
		{
			StartChange();
			TrimLeft();
			TrimRight();
			FinishChange();
		}

		/// <summary>
		/// Trims this document of all leading whitespaces.
		/// </summary>
		public void TrimLeft()
		{
			StartChange();

			// Whitespace is counted across runs and paragraphs until the first non-whitespace
			// character. Every fully blank paragraph also adds one for its delimiter.
			int trimCount = 0;
			bool hasTextChar = false;

			foreach (Paragraph p in _paragraphs)
			{
				foreach (RunBase r in p)
				{
					string text = r.PlainText;
					for (int i = 0; i < text.Length && !hasTextChar; i++)
					{
						if (char.IsWhiteSpace(text[i]))
						{
							trimCount++;
						}
						else
						{
							hasTextChar = true;
						}
					}

					if (hasTextChar)
					{
						break;
					}
				}

				if (hasTextChar)
				{
					break;
				}

				// This is reached only when the whole paragraph was blank, so its delimiter is
				// trimmed too.
				trimCount++;
			}

			if (trimCount > 0)
			{
				RemoveCharacters(new Range(0, trimCount));
			}

			FinishChange();
		}

		/// <summary>
		/// Trims this document of all trailing whitespaces.
		/// </summary>
		public void TrimRight()
		{
			StartChange();

			// This counts down from the document end: one for each trailing whitespace character,
			// and one for each delimiter of a fully blank trailing paragraph. The remaining value
			// is where the removal starts.
			int trimStart = LastCharacterIndex;
			bool hasTextChar = false;

			foreach (Paragraph p in _paragraphs.Reverse())
			{
				foreach (RunBase r in p.Reverse())
				{
					string text = r.PlainText;
					for (int i = text.Length - 1; i >= 0 && !hasTextChar; i--)
					{
						if (char.IsWhiteSpace(text[i]))
						{
							trimStart--;
						}
						else
						{
							hasTextChar = true;
						}
					}

					if (hasTextChar)
					{
						break;
					}
				}

				if (hasTextChar)
				{
					break;
				}
				
				trimStart--;
			}
			
			// When nothing is trailing, trimStart still equals LastCharacterIndex and nothing is
			// removed.
			if (trimStart < LastCharacterIndex)
			{
				RemoveCharacters(new Range(trimStart, LastCharacterIndex));
			}

			FinishChange();
		}
		#endregion

		#region Iterators
		/// <summary>
		/// Iterates all paragraphs in the specified ranges, using the provided action to do so.
		/// </summary>
		/// <param name="ranges"> The ranges. </param>
		/// <param name="iterator">
		/// The action to use for each paragraph containing one or more characters from the ranges.
		/// </param>
		public void IterateParagraphs(Range[] ranges, Action<Paragraph> iterator)
		{
			if (ranges.IsEmpty())
			{
				return;
			}

			StartChange();
			ranges.ForEach(r => IterateParagraphs(r, iterator));
			FinishChange();
		}
		
		/// <summary>
		/// Iterates all paragraphs in the specified range, using the provided action to do so.
		/// </summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <param name="iterator">
		/// The action to use for each paragraph containing one or more characters from the range.
		/// </param>
		public void IterateParagraphs(Range range, Action<Paragraph> iterator)
		{
			if (range == Range.All)
			{
				range = EntireRange;
			}

			StartChange();

			for (int i = range.Start; i <= range.End;)
			{
				int index = i;
				Paragraph paragraph = FindParagraph(ref index);

				if (paragraph == null)
				{
					break;
				}
				
				iterator(paragraph);

				// The step jumps to the position just after this paragraph's delimiter, so each
				// paragraph touched by the range is visited once. The loop uses <=, so a caret at
				// the range end still visits its paragraph.
				i += 1 + paragraph.TextLength - index;
			}

			FinishChange();
		}

		/// <summary>
		/// Iterates all runs in the specified ranges, using the provided action to do so.
		/// </summary>
		/// <param name="ranges"> The ranges. </param>
		/// <param name="splitRuns">
		/// A value indicating whether or not to split runs at the start and end indices of
		/// the specified range.
		/// </param>
		/// <param name="iterator">
		/// The action to use for each paragraph containing one or more characters from the range.
		/// </param>
		public void IterateRuns(Range[] ranges, bool splitRuns, Action<RunBase> iterator)
		{
			if (ranges.IsEmpty())
			{
				return;
			}

			StartChange();
			ranges.ForEach(r => IterateRuns(r, splitRuns, iterator));
			FinishChange();
		}

		/// <summary>
		/// Iterates all runs in the specified range, using the provided action to do so.
		/// </summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <param name="splitRuns">
		/// A value indicating whether or not to split runs at the start and end indices of
		/// the specified range.
		/// </param>
		/// <param name="iterator">
		/// The action to use for each paragraph containing one or more characters from the range.
		/// </param>
		public void IterateRuns(Range range, bool splitRuns, Action<RunBase> iterator)
		{
			if (range == Range.All)
			{
				range = EntireRange;
			}

			StartChange();

			// Start equal to End marks a caret rather than a span. In that case the run is looked
			// up behind the caret, and the loop steps past that run.
			bool isCaret = range.Start == range.End;

			for (int i = range.Start; i <= range.End;)
			{
				int index = i;

				Paragraph paragraph = FindParagraph(ref index);
				if (paragraph == null)
				{
					break;
				}

				int paragraphTextLength = paragraph.TextLength;
				// The delimiter of a non-empty paragraph has no run and is stepped over. An empty
				// paragraph still yields its single empty run.
				if (index == paragraphTextLength && paragraphTextLength > 0)
				{
					i++;
				}
				else
				{
					int runIndex = index;
					RunBase run = FindRun(paragraph, ref runIndex, paragraph.TextLength > 0 ? isCaret : true);
					if (run == null)
					{
						break;
					}

					// This advances to the end of the found run, measured from the local offset in
					// it.
					i += run.Length - runIndex;
					if (isCaret || (paragraph.TextLength == 0))
					{
						i++;
					}

					// Splitting at the start offset leaves the text before the range in the
					// original run, and the iterator receives only the part inside the range.
					if (splitRuns && runIndex > 0)
					{
						RunBase splitRun = SplitRun(run, runIndex);
						paragraph.InsertRun(splitRun, paragraph.GetRunIndex(run) + 1);
						run = splitRun;
					}

					// When the run extends beyond the range end, its tail is split off so the
					// iterator never touches text after the range.
					if (splitRuns && i >= range.End)
					{
						RunBase splitRun = SplitRun(run, run.Length - (i - range.End));
						if (splitRun != null)
						{
							paragraph.InsertRun(splitRun, paragraph.GetRunIndex(run) + 1);
						}
					}

					iterator(run);
				}
			}

			// Runs split above are merged back by compacting if the iterator left them with equal
			// settings.
			CompactRuns();

			FinishChange();
		}
		
		/// <summary>
		/// Iterates all paragraphs in this document, using the provided action, returning the range and paragraph
		/// that was encountered for each interation.
		/// </summary>
		/// <param name="iterator">
		/// The action to use for each paragraph in this document.
		/// </param>
		public void IterateAllParagraphs(Action<Range, Paragraph> iterator)
		{
			// Each reported range excludes the paragraph's delimiter, but the next start skips
			// over it.
			int index = 0;
			foreach (Paragraph paragraph in _paragraphs)
			{
				iterator(new Range(index, index + paragraph.TextLength), paragraph);
				index += paragraph.TextLength + 1;
			}
		}

		/// <summary>
		/// Iterates all runs in this document, using the provided action, returning the run that was
		/// encountered for each interation.
		/// </summary>
		/// <param name="iterator">
		/// The action to use for each run in this document.
		/// </param>
		public void IterateAllRuns(Action<Range, RunBase> iterator)
		{
			int index = 0;
			foreach (Paragraph paragraph in _paragraphs)
			{
				foreach (RunBase run in paragraph)
				{
					iterator(new Range(index, index + run.Length), run);
					index += run.Length;
				}

				// This skips the delimiter position between paragraphs so run ranges stay in
				// document coordinates.
				index++;
			}
		}
		#endregion

		#region Modifiers
		/// <summary>
		/// Splits this document at the specified index, removing everything after the split and returning the result
		/// as a new document.
		/// </summary>
		/// <param name="index">
		/// The index to split this document at.
		/// </param>
		/// <returns>
		/// The document resulting from the split.
		/// </returns>
		public TextDocument SplitDocument(int index)
		{
			UndoStack?.BeginCommit(UndoActionTypes.Text.ToAction());
			StartChange();

			index = index.Clamp(0, LastCharacterIndex);
			TextDocument result = new TextDocument(false, Settings.Clone(), ListSettingsCollection.Clone(), Attributes.Clone());

			// Insert a new paragraph if the index is at either end of the document, or within the text of
			// a paragraph
			bool insertNewParagraph = index == 0 || index == LastCharacterIndex;
			if (!insertNewParagraph)
			{
				int currentIndex = index;
				Paragraph paragraph = FindParagraph(ref currentIndex);
				insertNewParagraph = currentIndex > 0 && currentIndex < paragraph.TextLength;

				// Move forward if end of paragraph
				if (!insertNewParagraph && currentIndex == paragraph.TextLength)
				{
					index++;
				}
			}

			if (insertNewParagraph)
			{
				index = InsertParagraph(index);
			}

			// Iterate all paragraphs after the returning index and remove them from this document,
			// and add them to the new document
			for (int paragraphIndex = GetParagraphIndex(FindParagraph(ref index)); paragraphIndex < _paragraphs.Count; )
			{
				result.AddParagraph(_paragraphs[paragraphIndex]);
				RemoveParagraph(paragraphIndex);
			}

			FinishChange();
			UndoStack?.EndCommit(canMerge: true);

			return result;
		}

		/// <summary>
		/// Returns this document as a subset document with the specified ranges.
		/// <para/>
		/// All ranges in the sequence are moved to the first indices so that the ranges are contiguous.
		/// </summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <returns>
		/// The sub-document containing the subset text and formatting.
		/// </returns>
		public TextDocument Subset(Range range)
		{
			return Subset(range.MakeArray());
		}

		/// <summary>
		/// Returns this document as a subset document with the specified ranges.
		/// <para/>
		/// All ranges in the sequence are moved to the first indices so that the ranges are contiguous.
		/// </summary>
		/// <param name="ranges">
		/// The ranges.
		/// </param>
		/// <returns>
		/// The sub-document containing the subset text and formatting.
		/// </returns>
		public TextDocument Subset(Range[] ranges)
		{
			TextDocument result = new TextDocument(false, Settings.Clone(), ListSettingsCollection.Clone(), Attributes.Clone());
			Paragraph resultParagraph = null;

			foreach (Range range in ranges)
			{
				ClampRange(range, out int start, out int end);

				bool isNextParagraph = false;
				for (int actualIndex = start; actualIndex < end;)
				{
					int searchIndex = actualIndex;
					Paragraph paragraph = FindParagraph(ref searchIndex);
					if (paragraph == null)
					{
						break;
					}

					// A new result paragraph starts at the first piece copied and after every
					// source paragraph crossed. The first paragraph of a later range continues the
					// last result paragraph, which joins the ranges contiguously.
					if (isNextParagraph || resultParagraph == null)
					{
						resultParagraph = result.AddParagraph(paragraph.Settings);
					}

					isNextParagraph = true;

					// A paragraph fully inside the range is cloned whole, and the step also skips
					// its delimiter.
					if (searchIndex == 0 && actualIndex + paragraph.TextLength <= end)
					{
						paragraph.CloneItems().ForEach(resultParagraph.AddRun);
						actualIndex += paragraph.TextLength + 1;
						continue;
					}

					int currentRunIndex = searchIndex;
					RunBase currentRun = FindRun(paragraph, ref currentRunIndex).Clone();
					while (currentRun != null && actualIndex < end)
					{
						// The first run of a partial paragraph may start before the range. The
						// split keeps only the part from the offset on, and later runs start at
						// offset 0.
						if (currentRunIndex != 0)
						{
							currentRun = currentRun.Split(currentRunIndex);
						}

						// The part beyond the range end is split off and dropped. Split returns
						// that part, and only the remainder is kept.
						if (currentRun.Length > (end - actualIndex))
						{
							currentRun.Split(end - actualIndex);
						}

						resultParagraph.AddRun(currentRun);

						actualIndex += currentRun.Length;
						searchIndex += currentRun.Length;

						currentRunIndex = searchIndex;
						currentRun = FindRun(paragraph, ref currentRunIndex, false)?.Clone();
					}

					// This steps over the source paragraph delimiter, and the next pass opens a
					// new result paragraph.
					actualIndex++;
				}
			}

			return result;
		}

		/// <summary>
		/// Clamps the specific range to be inside the bounds of the document, from the 0-index to the
		/// <see cref="LastCharacterIndex"/>.
		/// </summary>
		/// <param name="range">
		/// The range.
		/// </param>
		/// <param name="start">
		/// The clamped start index.
		/// </param>
		/// <param name="end">
		/// The clamped end index.
		/// </param>
		private void ClampRange(Range range, out int start, out int end)
		{
			if (range == Range.All)
			{
				range = EntireRange;
			}

			start = Math.Max(range.Start, 0);
			end = Math.Min(range.End, LastCharacterIndex);
		}

		/// <summary>
		/// Merges a specified document with this document. The <paramref name="prepend"/> parameter specifies whether or
		/// not the content should be inserted at the start of this document, or the end of it.
		/// </summary>
		/// <param name="other">
		/// The source document.
		/// </param>
		/// <param name="prepend">
		/// A value indicating whether or not to prepend the content, i.e. insert it at the start, or at the end.
		/// </param>
		public void MergeDocument(TextDocument other, bool prepend = false)
		{
			if (other == null || !other.Any())
			{
				return;
			}

			UndoStack?.BeginCommit(UndoActionTypes.Text.ToAction());
			StartChange();

			// Copies of the source paragraphs are inserted, so the source keeps its own. When
			// prepending, the paragraphs go in from index 0 on, keeping their order.
			int index = prepend ? 0 : _paragraphs.Count;
			other.ForEach(p =>
			{
				Paragraph copy = new Paragraph(p.Settings.Clone());
				p.ForEach(r => copy.AddRun(r.Clone()));
				InsertParagraph(index++, copy);
			});

			FinishChange();
			UndoStack?.EndCommit(canMerge: true);
		}
		#endregion

		#region Creators
		/// <summary>
		/// Creates a clone of this document, using the settings and runs from this document.
		/// </summary>
		/// <returns>
		/// The cloned copy containing the exact same settings and runs.
		/// </returns>
		public TextDocument Clone()
		{
			TextDocument result = new TextDocument(false, Settings.Clone(), ListSettingsCollection.Clone(), Attributes.Clone());

			// Changes are batched so the clone derives its defaults and raises its notification
			// once, after all paragraphs are added.
			result.StartChange();

			foreach (Paragraph paragraph in this)
			{
				Paragraph newParagraph = new Paragraph(paragraph.Settings.Clone());
				foreach (RunBase runBase in paragraph)
				{
					newParagraph.AddRun(runBase.Clone());
				}

				result.AddParagraph(newParagraph);
			}

			result.FinishChange();

			return result;
		}

		/// <summary>
		/// Creates a document with the same paragraph and line spacing settings, as well as run settings, but with no
		/// content or formatting.
		/// </summary>
		/// <returns>
		/// A document containing empty paragraphs with the same formatting as the source document.
		/// </returns>
		public TextDocument CloneAsEmpty()
		{
			TextDocument result = new TextDocument(false, Settings.Clone(), ListSettingsCollection.Clone(), Attributes.Clone());
			// The first paragraph and its first run are required. A document with no paragraphs or
			// no runs throws here.
			Paragraph paragraph = _paragraphs.First();
			RunBase run = paragraph.First();

			Paragraph newParagraph = new Paragraph(paragraph.Settings.Clone());
			TextRun newRun = new TextRun(string.Empty, run.Settings.Clone());
			newParagraph.AddRun(newRun);

			result.AddParagraph(newParagraph);

			return result;
		}
		#endregion

		/// <summary>
		/// Compacts runs in all paragraphs by traversing them reversely, removing empty runs and
		/// merging runs with preceding runs of equal settings.
		/// </summary>
		public void CompactRuns()
		{
			StartChange();
			
			foreach (Paragraph paragraph in _paragraphs)
			{
				// Runs are traversed from the last to the first, so removing run i never shifts
				// the runs still to be visited. A merge folds run i into run i - 1.
				for (int i = paragraph.RunCount - 1; i >= 0; i--)
				{
					RunBase run = paragraph[i];
					RunBase previousRun = i - 1 < 0 ? null : paragraph[i - 1];

					// An empty run is removed only while other runs remain, so a paragraph always
					// keeps at least one run.
					if (run.IsEmpty && paragraph.RunCount > 1)
					{
						paragraph.RemoveRun(run);
					}
					else if (previousRun != null && previousRun.CanMerge(run))
					{
						// Runs merge only when CanMerge allows it and their settings compare
						// equal.
						if (run.Settings == previousRun.Settings)
						{
							previousRun.MergeFrom(run);
							paragraph.RemoveRun(run);
						}
					}
				}
			}

			FinishChange();
		}

		/// <summary>
		/// Assigns copies of the specified settings and document attributes to this document.
		/// </summary>
		/// <param name="settings">
		/// The settings.
		/// </param>
		/// <param name="attributes">
		/// The document attributes.
		/// </param>
		public void AssignSettings(TextDocumentSettings settings, TextDocumentAttributes attributes)
		{
			Settings = settings.Clone();
			Attributes = attributes.Clone();
		}
		
		/// <summary>
		/// Forces assignment of paragraph and run setting values overriding all values in <see cref="ParagraphSettings"/> and
		/// <see cref="RunSettings"/> that have an instance of <see cref="TextDocumentAttribute"/> attached to them, that are currently
		/// assigned to the full text of this document (or would be if the text one is looking at is the entire document).
		/// </summary>
		public void ForceToDefaultSettings()
		{
			// This pushes the document-wide default values back onto every paragraph and run. It
			// is the reverse of the derivation in OnDocumentChanged, and again covers only
			// properties marked with TextDocumentAttribute.
			foreach (PropertyInfo pi in typeof(ParagraphSettings)
				.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(x => Attribute.IsDefined(x, typeof(TextDocumentAttribute), inherit: false)))
			{
				if (_attributes?.ParagraphSettings != null)
				{
					object value = pi.GetValue(_attributes.ParagraphSettings);
					TextDocumentAttribute attribute = Attribute
						.GetCustomAttribute(pi, typeof(TextDocumentAttribute)) as TextDocumentAttribute;

					foreach (Paragraph p in _paragraphs)
					{
						SetParagraphSettingsAttributeValue(p.Settings, pi, value, attribute);
					}
				}
			}

			foreach (PropertyInfo pi in typeof(RunSettings)
				.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(x => Attribute.IsDefined(x, typeof(TextDocumentAttribute), inherit: false)))
			{
				if (_attributes?.RunSettings != null)
				{
					object value = pi.GetValue(_attributes.RunSettings);

					_paragraphs.SelectMany(p => p).ForEach(r => pi.SetValue(r.Settings, value));
				}
			}
		}

		/// <summary>
		/// Sets whether or not this document is currently being deserialized.
		/// </summary>
		/// <param name="value">
		/// The value.
		/// </param>
		public void SetIsDeserializing(bool value)
		{
			IsDeserializing = value;
		}

		#region Recursion on parent
		/// <summary>
		/// Adds a new paragraph as the last paragraph of this document.
		/// </summary>
		private void AddParagraph(Paragraph paragraph)
		{
			InsertParagraph(_paragraphs.Count, paragraph);
		}
			
		/// <summary>
		/// Inserts a new paragraph into this document at the specified index.
		/// </summary>
		/// <param name="index">
		/// The index.
		/// </param>
		/// <param name="paragraph">
		/// The paragraph.
		/// </param>
		private void InsertParagraph(int index, Paragraph paragraph)
		{
			// A paragraph takes the document's undo stack before insertion, so its own edits are
			// recorded in the same history.
			paragraph.UndoStack = UndoStack;
			_paragraphs.Insert(index, paragraph);

			// Undo and redo are expressed through these same private methods, so replaying them
			// records the matching inverse action.
			UndoStack?.Commit(
				UndoActionTypes.Text.ToAction(),
				() => RemoveParagraph(index),
				() => InsertParagraph(index, paragraph));
		}
			
		/// <summary>
		/// Removes the paragraph at the specified index from this document.
		/// </summary>
		/// <param name="index">
		/// The index.
		/// </param>
		private void RemoveParagraph(int index)
		{
			// The paragraph instance is captured so undo reinserts the same object at the same
			// index.
			Paragraph paragraph = _paragraphs[index];

			_paragraphs.RemoveAt(index);

			UndoStack?.Commit(
				UndoActionTypes.Text.ToAction(),
				() => InsertParagraph(index, paragraph),
				() => RemoveParagraph(index));
		}
		#endregion
		
		#region Finders
		/// <summary>
		/// Retrieves the paragraph in which the character at the specified index is on. The specified character index
		/// is converted to a character index relative to the start of the paragraph.
		/// </summary>
		/// <param name="characterIndex">
		/// The index.
		/// </param>
		/// <returns>
		/// The paragraph.
		/// </returns>
		private Paragraph FindParagraph(ref int characterIndex)
		{
			// This maps a document index to a paragraph and rewrites it in place as an index
			// within that paragraph. For "ab","c", index 2 gives the first paragraph with local
			// index 2 (== TextLength, its delimiter), and index 3 gives the second paragraph with
			// 0. A negative index, or one past LastCharacterIndex, gives null and leaves the index
			// unchanged.
			if (characterIndex >= 0)
			{
				int totalIndex = 0;
				for (int i = 0; i < _paragraphs.Count; i++)
				{
					Paragraph paragraph = _paragraphs[i];
					totalIndex += paragraph.TextLength;

					// The running sum plus i adds one delimiter per earlier paragraph, so the end
					// position of each paragraph still belongs to that paragraph.
					if ((totalIndex + i) >= characterIndex && characterIndex >= 0)
					{
						characterIndex = paragraph.TextLength - (totalIndex + i - characterIndex);
						return paragraph;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Retrieves the run from in the specified paragraph in which the character at the specified index is on.
		/// The specified character index is converted to a character index relative to the start of the run.
		/// </summary>
		/// <param name="paragraph">
		/// The paragraph.
		/// </param>
		/// <param name="characterIndex">
		/// The index.
		/// </param>
		/// <param name="lookBehind">
		/// A value indicating whether or not to look behind at the preceding run settings if
		/// <paramref name="characterIndex"/> is at the start of a run.
		/// </param>
		/// <returns>
		/// The run.
		/// </returns>
		private RunBase FindRun(Paragraph paragraph, ref int characterIndex, bool lookBehind = true)
		{
			// This rewrites the paragraph-local index to a run-local one. With runs of length 3
			// and 2, index 3 gives the first run at offset 3 when lookBehind is true, or the
			// second run at offset 0 when it is false. An index past the last run gives null,
			// which callers treat as the paragraph delimiter.
			if (paragraph != null && characterIndex >= 0)
			{
				int runCount = paragraph.RunCount;
				int index = 0;
				for (int i = 0; i < runCount; i++)
				{
					RunBase run = paragraph[i];
					index += run.Length;

					// With lookBehind, an empty run at the paragraph start matches index 0. This
					// is what lets empty paragraphs, which hold one empty run, still yield a run.
					if ((lookBehind && index >= characterIndex) || (!lookBehind && index > characterIndex))
					{
						characterIndex = run.Length - (index - characterIndex);
						return run;
					}
				}
			}

			return null;
		}
		#endregion

		#region Text formatting
		/// <summary>
		/// Inserts a run into this document at the specified position. The run is generated using the function
		/// delegate specified.
		/// </summary>
		/// <param name="characterIndex">
		/// The character index to start insertion.
		/// </param>
		/// <param name="newRunGenerator">
		/// The generator function.
		/// </param>
		/// <param name="settings">
		/// The run settings for the run.
		/// </param>
		/// <returns>
		/// The amount the cursor needs to be incremented.
		/// </returns>
		private int InsertRun(int characterIndex, Func<RunSettings, RunBase> newRunGenerator, RunSettings settings = null)
		{
			UndoStack?.BeginCommit(UndoActionTypes.Text.ToAction());
			StartChange();

			int returnIndex = characterIndex;

			int currentIndex = characterIndex;
			Paragraph paragraph = FindParagraph(ref currentIndex);

			int innerIndexCopy = currentIndex;
			RunBase currentRun = FindRun(paragraph, ref innerIndexCopy);

			// The run generator always receives a clone. Null settings fall back to the run at the
			// insertion point, which is the preceding run at a boundary because FindRun looks
			// behind here.
			RunBase newRun = newRunGenerator((settings ?? (currentRun != null ? currentRun.Settings : new RunSettings())).Clone());

			int index = currentRun != null ? paragraph.GetRunIndex(currentRun) : 0;

			// If we're looking inside the run, split it so that the new run is inserted in the middle,
			// not at the end or beginning
			if (currentRun != null)
			{
				// Inserting strictly inside a run splits it, so the new run goes between the two
				// halves at index + 1.
				if (innerIndexCopy > 0 && innerIndexCopy < currentRun.Length)
				{
					paragraph.InsertRun(SplitRun(currentRun, innerIndexCopy), index + 1);
				}
				else if (currentIndex == 0)
				{
					index--;
				}
			}

			// The returned caret position advances by the inserted length. A TabRun contributes
			// its own Length, not the tab count.
			returnIndex += newRun.Length;
			paragraph.InsertRun(newRun, index + 1);

			// Compacting here merges the new run with neighbours of equal settings and drops empty
			// runs. Callers must therefore not hold run indices across this call.
			CompactRuns();

			FinishChange();
			UndoStack?.EndCommit();

			return returnIndex;
		}

		/// <summary>
		/// Splits the specified paragraph into two paragraphs at the specified text position, with the confines
		/// of the run indices of the found run. Returns the second paragraph, discarding all runs preceding the
		/// found run.
		/// <para/>
		/// If the character is not found, null is returned.
		/// </summary>
		/// <param name="paragraph">
		/// The paragraph.
		/// </param>
		/// <param name="characterIndex">
		/// The character index in the specified paragraph that is the character in the run that is split into two
		/// runs: all preceding runs are added to the first paragraph, and all successing ones (including parts of
		/// the split run) is added to the second.
		/// </param>
		/// <param name="paragraphSettings">
		/// The settings for the following paragraph.
		/// </param>
		/// <returns>
		/// The split paragraph.
		/// </returns>
		private Paragraph SplitParagraph(Paragraph paragraph, int characterIndex, ParagraphSettings paragraphSettings = null)
		{
			if (paragraph == null || characterIndex > paragraph.TextLength)
			{
				return null;
			}

			RunBase run = FindRun(paragraph, ref characterIndex);
			// Settings for the new paragraph are always cloned, so the two halves never share one
			// settings object.
			paragraphSettings = paragraphSettings != null ? paragraphSettings.Clone() : paragraph.Settings.Clone();

			if (run == null)
			{
				return null;
			}

			Paragraph result = new Paragraph(paragraphSettings);
			int runIndex = paragraph.GetRunIndex(run) + 1;
			// The part of the found run after the split offset starts the new paragraph. All later
			// runs are then moved across in order.
			result.AddRun(SplitRun(run, characterIndex));

			// RemoveRunAt shifts the next run into runIndex, so the loop never increments.
			while (runIndex < paragraph.RunCount)
			{
				run = paragraph[runIndex];
				paragraph.RemoveRunAt(runIndex);
				result.AddRun(run);
			}

			return result;
		}

		/// <summary>
		/// Splits the specified run in the confines of the text of it (the length of it), and returns the
		/// second run, i.e. everything after the split.
		/// </summary>
		/// <param name="run">
		/// The run.
		/// </param>
		/// <param name="characterIndex">
		/// The character index in the specified run from where to split it.
		/// </param>
		/// <returns>
		/// The split run.
		/// </returns>
		private RunBase SplitRun(RunBase run, int characterIndex)
		{
			// SplitRun returns null when the run refuses the split, and callers inserting its
			// result must check for null.
			if (run == null ||
				!run.CanSplit(characterIndex))
			{
				return null;
			}

			return run.Split(characterIndex);
		}

		/// <summary>
		/// Retrieves the index of the specified paragraph in this document.
		/// </summary>
		/// <param name="paragraph">
		/// The paragraph.
		/// </param>
		/// <returns>
		/// The index into the collection of paragraphs, or -1 if not found.
		/// </returns>
		private int GetParagraphIndex(Paragraph paragraph)
		{
			return _paragraphs.FindIndex(p => ReferenceEquals(p, paragraph));
		}
		#endregion

		#region On delegates
		/// <summary>
		/// Starts a change, only invoking document update methods when the internal lock has reached the initial state
		/// once again.
		/// </summary>
		private void StartChange()
		{
			_changeLevel++;
		}

		/// <summary>
		/// Finishes a change, invoking method updates when the internal lock reaches the initial state once
		/// again.
		/// </summary>
		private void FinishChange()
		{
			_changeLevel--;
			OnDocumentChanged(false);
		}

		/// <summary>
		/// Invoked when documents content changed or needed an update. If <paramref name="hasActualChanges"/> is true,
		/// the document has definitiely changed content and should be updated.
		/// </summary>
		/// <param name="hasActualChanges">
		/// A value indicating whether or not there actually was changed made to the document.
		/// </param>
		private void OnDocumentChanged(bool hasActualChanges)
		{
			// Nothing is reported or derived while deserializing. Calls made in this state are
			// dropped, not queued, so a change flagged during deserialization is never reported
			// later.
			if (IsDeserializing)
			{
				return;
			}

			if (hasActualChanges)
			{
				_hasActualChanges = true;
			}

			// Defaults are derived and DocumentChanged is raised only once the outermost
			// StartChange/FinishChange pair has closed and something has actually changed. A
			// nested edit that calls FinishChange at level 1 or more only records the flag.
			if (_changeLevel == 0 && _hasActualChanges)
			{
				// Copy document attributes until the "Commit" delegate has been called.
				// This is done in order to track changes in paragraph and/or run settings, after an undo/redo action has
				// been performed.
				if (UndoStack != null && UndoStack.IsRecording)
				{
					TextDocumentAttributes attributes = Attributes.Clone();
					UndoStack
						?.Commit(
							() =>
							{
								Attributes = attributes;
							},
							() => { });
				}

				// Suppression stops the writes into Attributes below from raising SettingsChanged.
				// That event is wired to OnDocumentChanged and would otherwise re-enter this
				// method for every property written.
				Attributes.BeginSuppressOnSettingsChanged();

				// Default paragraph and run settings are derived from the settings of the first paragraph and the first run of that paragraph respectively.
				Paragraph firstParagraph = _paragraphs.FirstOrDefault();
				RunBase firstRun = _paragraphs.SelectMany(p => p).FirstOrDefault();

				// A run that is subscript or superscript does not represent the document's
				// baseline formatting. The first run with ScriptLevel 0 is used instead, but only
				// when the document has more than one run.
				bool skippedScriptRuns = false;
				if (firstRun != null && firstRun.Settings.ScriptLevel != 0)
				{
					// If the first run is not on the baseline, i.e. subscript or superscript, search for a run that is and use that instead.
					if (_paragraphs.Sum(p => p.Count()) > 1)
					{
						// This can become null when every run is scripted, in which case the run
						// loop below copies nothing.
						firstRun = _paragraphs.SelectMany(p => p).FirstOrDefault(r => r.Settings.ScriptLevel == 0);
						skippedScriptRuns = true;
					}
				}

				foreach (PropertyInfo pi in typeof(ParagraphSettings)
					.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(x => Attribute.IsDefined(x, typeof(TextDocumentAttribute), inherit: false)))
				{
					if (firstParagraph == null)
					{
						break;
					}

					object value = pi.GetValue(firstParagraph.Settings);
					// A paragraph property becomes the document default only when every paragraph
					// holds an equal value. For example, with left indents of 0, 0 and 12 the
					// default is left unchanged.
					bool isEqualInAllParagraphs = _paragraphs.Select(p => p.Settings).All(s =>
						Equals(s.GetType().GetProperty(pi.Name)?.GetValue(s), value));

					TextDocumentAttribute attribute = Attribute
						.GetCustomAttribute(pi, typeof(TextDocumentAttribute)) as TextDocumentAttribute;

					// Tab stops are the exception: they are always taken from the first paragraph,
					// even when the paragraphs disagree.
					if (isEqualInAllParagraphs || attribute?.Type == TextAttributeType.TabStops)
					{
						SetParagraphSettingsAttributeValue(_attributes.ParagraphSettings, pi, value, attribute);
					}
				}

				foreach (PropertyInfo pi in typeof(RunSettings)
					.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(x => Attribute.IsDefined(x, typeof(TextDocumentAttribute), inherit: false)))
				{
					if (firstRun == null)
					{
						break;
					}

					// StrokeColor should only be assigned to the TextDocumentAttributes if the stroke is actually
					// visible. Otherwise, it is ignored.
					if (pi.Name == nameof(RunSettings.StrokeColor) && !_attributes.RunSettings.IsStrokeVisible)
					{
						continue;
					}

					object value = pi.GetValue(firstRun.Settings);
					bool isEqualInAllRuns = _paragraphs.SelectMany(p => p).Select(r => r.Settings).All(s =>
						Equals(s.GetType().GetProperty(pi.Name)?.GetValue(s), value));

					// When scripted runs were skipped, the chosen baseline run's values are copied
					// even if other runs disagree.
					if (isEqualInAllRuns || skippedScriptRuns)
					{
						pi.SetValue(_attributes.RunSettings, value);
					}
				}
				
				// This is the matching snapshot after the recomputation, with a redo action only.
				// Redo then reapplies the derived attributes rather than recomputing them.
				if (UndoStack != null && UndoStack.IsRecording)
				{
					TextDocumentAttributes attributes = Attributes.Clone();
					UndoStack?
						.Commit(
							() => { },
							() =>
							{
								Attributes = attributes;
							});
				}

				Attributes.EndSuppressOnSettingsChanged();

				// The flag is cleared before raising the event, so edits made by a DocumentChanged
				// handler start a fresh cycle.
				_hasActualChanges = false;

				DocumentChanged?.Invoke(this);
			}
		}

		private void SetParagraphSettingsAttributeValue(
			ParagraphSettings settings,
			PropertyInfo pi,
			object value,
			TextDocumentAttribute attribute)
		{
			// Tab stops are copied stop by stop into the existing collection, so the target never
			// shares the source collection instance.
			if (attribute?.Type == TextAttributeType.TabStops)
			{
				TabStopCollection tabStops = value as TabStopCollection;
				if (tabStops != null)
				{
					settings.TabStops.Clear();
					tabStops.ForEach(t => settings.TabStops.AddStop(t.Position, t.Type));
				}
			}
			else if (pi.GetSetMethod() != null)
			{
				pi.SetValue(settings, value);
			}
		}

		/// <summary>
		/// Invoked whenever the settings or runs of this document have changed.
		/// </summary>
		private void OnDocumentChanged()
		{
			OnDocumentChanged(true);
		}

		/// <summary>
		/// Invoked whenever a paragraph has changed in any way.
		/// </summary>
		/// <param name="paragraph">
		/// The changed paragraph.
		/// </param>
		private void OnParagraphChanged(Paragraph paragraph)
		{
			OnDocumentChanged(true);
		}

		/// <summary>
		/// Invoked whenever the list settings has changed for any list.
		/// </summary>
		/// <param name="listSettings">
		/// The changed list settings collection.
		/// </param>
		private void OnListSettingsChanged(ListSettingsCollection listSettings)
		{
			OnDocumentChanged(true);
		}
		#endregion
		
		#region Operators
		public static bool operator ==(TextDocument lhs, TextDocument rhs)
		{
			return lhs.NullableEquals(rhs);
		}
		
		public static bool operator !=(TextDocument lhs, TextDocument rhs)
		{
			return !lhs.NullableEquals(rhs);
		}
		#endregion
	}
}
