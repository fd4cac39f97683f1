using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System;
using System.Collections;
using System.Windows.Media;

namespace Pro.Text
{
	/// <summary>
	/// Formatting for one paragraph: alignment, spacing, indents, tab stops and list membership.
	/// Every setter commits the old and new value to UndoStack, and nothing is recorded while
	/// UndoStack is null.
	/// </summary>
	public class ParagraphSettings : NotifyPropertyChangedBase, IEquatable<ParagraphSettings>, ICloneable<ParagraphSettings>
	{
		#region Constructors

		/// <summary>
		/// The defaults are left aligned single spacing (relative to 1, so the content height
		/// decides) with no paragraph spacing or indents, no tab stops and no list.
		/// </summary>
		public ParagraphSettings() : this(DefaultAlignment, DefaultSpacingMode, DefaultLineSpacing, 0, 0, 0, 0, 0, 0) { }

		/// <summary>
		/// The list fields are not taken here: the paragraph starts outside any list (ListIndex
		/// -1) at level 0, with no bullet colour and a bullet scalar of 1. The tab stops start
		/// empty.
		/// </summary>
		public ParagraphSettings(ParagraphAlignment alignment, LineSpacingMode spacingMode, double lineSpacing, double additionalLineSpacing, double beforeParagraph, double afterParagraph, double firstLineIndent, double leftIndent, double rightIndent)
		{
			_alignment = alignment;
			_spacingMode = spacingMode;
			_lineSpacing = lineSpacing;
			_additionalLineSpacing = additionalLineSpacing;
			_beforeParagraph = beforeParagraph;
			_afterParagraph = afterParagraph;
			_firstLineIndent = firstLineIndent;
			_leftIndent = leftIndent;
			_rightIndent = rightIndent;
		}

		#endregion

		#region Public Members

		#region Properties

		/// <summary>
		/// Gets or sets the undo stack. It is handed on to the tab stops, so their edits are
		/// recorded in the same history.
		/// </summary>
		public UndoStack UndoStack
		{
			get { return _undoStack; }
			set
			{
				_undoStack = value;
				_tabStops.UndoStack = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the paragraph's lines.
		/// </summary>
		[TextDocument]
		public ParagraphAlignment Alignment
		{
			get { return _alignment; }
			set
			{
				SetValue(nameof(Alignment), ref _alignment, value, (o, n) => UndoStack?.Commit(UndoActionTypes.ParagraphAlignment.ToAction(), this, nameof(Alignment), o, n));
			}
		}

		/// <summary>
		/// Gets or sets how LineSpacing is applied to the height of each line.
		/// </summary>
		[TextDocument]
		public LineSpacingMode SpacingMode
		{
			get { return _spacingMode; }
			set
			{
				SetValue(nameof(SpacingMode), ref _spacingMode, value, (o, n) => UndoStack?.Commit(UndoActionTypes.LineSpacing.ToAction(), this, nameof(SpacingMode), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the line spacing: a height for Absolute and Relative, a factor for
		/// Multiple.
		/// </summary>
		[TextDocument]
		public double LineSpacing
		{
			get { return _lineSpacing; }
			set
			{
				SetValue(nameof(LineSpacing), ref _lineSpacing, value, (o, n) => UndoStack?.Commit(UndoActionTypes.LineSpacing.ToAction(), this, nameof(LineSpacing), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the spacing added to every line's height, whatever the SpacingMode.
		/// </summary>
		[TextDocument]
		public double AdditionalLineSpacing
		{
			get { return _additionalLineSpacing; }
			set
			{
				SetValue(nameof(AdditionalLineSpacing), ref _additionalLineSpacing, value, (o, n) => UndoStack?.Commit(UndoActionTypes.LineSpacing.ToAction(), this, nameof(AdditionalLineSpacing), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the space before the paragraph.
		/// </summary>
		[TextDocument]
		public double BeforeParagraph
		{
			get { return _beforeParagraph; }
			set
			{
				SetValue(nameof(BeforeParagraph), ref _beforeParagraph, value, (o, n) => UndoStack?.Commit(UndoActionTypes.BeforeParagraph.ToAction(), this, nameof(BeforeParagraph), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the space after the paragraph.
		/// </summary>
		[TextDocument]
		public double AfterParagraph
		{
			get { return _afterParagraph; }
			set
			{
				SetValue(nameof(AfterParagraph), ref _afterParagraph, value, (o, n) => UndoStack?.Commit(UndoActionTypes.AfterParagraph.ToAction(), this, nameof(AfterParagraph), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the indent of the first line, added to LeftIndent.
		/// </summary>
		[TextDocument]
		public double FirstLineIndent
		{
			get { return _firstLineIndent; }
			set
			{
				SetValue(nameof(FirstLineIndent), ref _firstLineIndent, value, (o, n) => UndoStack?.Commit(UndoActionTypes.FirstLineIndent.ToAction(), this, nameof(FirstLineIndent), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the indent of every line from the left.
		/// </summary>
		[TextDocument]
		public double LeftIndent
		{
			get { return _leftIndent; }
			set
			{
				SetValue(nameof(LeftIndent), ref _leftIndent, value, (o, n) => UndoStack?.Commit(UndoActionTypes.LeftIndent.ToAction(), this, nameof(LeftIndent), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the indent of every line from the right.
		/// </summary>
		[TextDocument]
		public double RightIndent
		{
			get { return _rightIndent; }
			set
			{
				SetValue(nameof(RightIndent), ref _rightIndent, value, (o, n) => UndoStack?.Commit(UndoActionTypes.RightIndent.ToAction(), this, nameof(RightIndent), o, n));
			}
		}

		/// <summary>
		/// Gets the tab stops of the paragraph. The collection is never null and is edited in
		/// place; documents copy stops into it stop by stop.
		/// </summary>
		[TextDocument(TextAttributeType.TabStops)]
		public TabStopCollection TabStops => _tabStops;

		/// <summary>
		/// Gets a value indicating whether the paragraph is an item of a list.
		/// </summary>
		public bool IsPartOfList => _listIndex >= 0;

		// The list members carry no TextDocumentAttribute: ListIndex points into the owning
		// document's list collection, so it and the bullet settings that only apply to list items
		// are never derived into or assigned from document-wide settings.

		/// <summary>
		/// Gets or sets the index of the list in the document's ListSettingsCollection, or -1 when
		/// the paragraph is not part of a list.
		/// </summary>
		public int ListIndex
		{
			get { return _listIndex; }
			set
			{
				SetValue(nameof(ListIndex), ref _listIndex, value, (o, n) => UndoStack?.Commit(UndoActionTypes.ListIndex.ToAction(), this, nameof(ListIndex), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the level of the list item, 0 being the outermost.
		/// </summary>
		public int LevelIndex
		{
			get { return _levelIndex; }
			set
			{
				SetValue(nameof(LevelIndex), ref _levelIndex, value, (o, n) => UndoStack?.Commit(UndoActionTypes.LevelIndex.ToAction(), this, nameof(LevelIndex), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the colour of the list bullet or number. Null means that it takes the fill
		/// of the paragraph's first run.
		/// </summary>
		public Color? BulletColor
		{
			get { return _bulletColor; }
			set
			{
				SetValue(nameof(BulletColor), ref _bulletColor, value, (o, n) => UndoStack?.Commit(UndoActionTypes.ListBulletColor.ToAction(), this, nameof(BulletColor), o, n));
			}
		}

		/// <summary>
		/// Gets or sets the size of the list bullet or number relative to the character size of
		/// the paragraph's first run, e.g. 0.5 for half its size.
		/// </summary>
		public double BulletScalar
		{
			get { return _bulletScalar; }
			set
			{
				SetValue(nameof(BulletScalar), ref _bulletScalar, value, (o, n) => UndoStack?.Commit(UndoActionTypes.ListBulletSize.ToAction(), this, nameof(BulletScalar), o, n));
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Hashes the same fields that Equals compares; the tab stops are passed separately so
		/// their contents are hashed, not the collection's reference.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCodeHelper.GenerateHashCode(new IEnumerable[] { _tabStops },
				_alignment,
				_spacingMode,
				_lineSpacing,
				_additionalLineSpacing,
				_beforeParagraph,
				_afterParagraph,
				_firstLineIndent,
				_leftIndent,
				_rightIndent,
				_listIndex,
				_levelIndex,
				_bulletColor,
				_bulletScalar);
		}

		/// <summary>
		/// Compares the values of the settings, see <see cref="Equals(ParagraphSettings)"/>.
		/// </summary>
		public override bool Equals(object obj) => obj is ParagraphSettings other && Equals(other);

		/// <summary>
		/// Compares every setting, the tab stops by their contents in order. The undo stack is not
		/// compared.
		/// </summary>
		public bool Equals(ParagraphSettings other) => _alignment == other._alignment &&
													   _spacingMode == other._spacingMode &&
													   _lineSpacing == other._lineSpacing &&
													   _additionalLineSpacing == other._additionalLineSpacing &&
													   _beforeParagraph == other._beforeParagraph &&
													   _afterParagraph == other._afterParagraph &&
													   _firstLineIndent == other._firstLineIndent &&
													   _leftIndent == other._leftIndent &&
													   _rightIndent == other._rightIndent &&
													   _listIndex == other._listIndex &&
													   _levelIndex == other._levelIndex &&
													   _bulletColor == other._bulletColor &&
													   _bulletScalar == other._bulletScalar &&
													   _tabStops.ContentsMatchExactly(other._tabStops);

		#endregion

		#region ICloneable

		/// <summary>
		/// Writes the fields directly, so the copy raises no property changes and records no undo
		/// entries, and it starts with no undo stack of its own. The tab stops are copied into a
		/// new collection, which keeps the source collection's stack until the copy is given one.
		/// </summary>
		public ParagraphSettings Clone() => new ParagraphSettings(_alignment, _spacingMode, _lineSpacing, _additionalLineSpacing, _beforeParagraph, _afterParagraph, _firstLineIndent, _leftIndent, _rightIndent)
		{
			_listIndex = _listIndex,
			_levelIndex = _levelIndex,
			_bulletColor = _bulletColor,
			_bulletScalar = _bulletScalar,
			_tabStops = _tabStops.Clone()
		};

		#endregion

		#region Operators

		/// <summary>
		/// Equality goes through NullableEquals, so either operand can be null.
		/// </summary>
		public static bool operator ==(ParagraphSettings lhs, ParagraphSettings rhs) => lhs.NullableEquals(rhs);

		/// <summary>
		/// Inequality goes through NullableEquals, so either operand can be null.
		/// </summary>
		public static bool operator !=(ParagraphSettings lhs, ParagraphSettings rhs) => !lhs.NullableEquals(rhs);

		#endregion

		#endregion

		#region Private Members

		private const ParagraphAlignment DefaultAlignment = ParagraphAlignment.Left;
		private const LineSpacingMode DefaultSpacingMode = LineSpacingMode.Relative;
		private const double DefaultLineSpacing = 1.0;

		private UndoStack _undoStack;
		private ParagraphAlignment _alignment;
		private LineSpacingMode _spacingMode;
		private double _lineSpacing;
		private double _additionalLineSpacing;
		private double _beforeParagraph;
		private double _afterParagraph;
		private double _firstLineIndent;
		private double _leftIndent;
		private double _rightIndent;
		private TabStopCollection _tabStops = new TabStopCollection();
		private int _listIndex = -1;
		private int _levelIndex;
		private Color? _bulletColor;
		private double _bulletScalar = 1.0;

		#endregion
	}
}
