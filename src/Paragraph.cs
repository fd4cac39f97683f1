using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pro.Common.Collections;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;

namespace Pro.Text
{
	/// <summary>
	/// Represents a collection of individual text blocks, which collectively make up
	/// a paragraph.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{AllText}")]
	public class Paragraph : IEquatable<Paragraph>, IEnumerable<RunBase>
	{
		private readonly List<RunBase> _runs = new List<RunBase>();
		private ParagraphSettings _settings;
		private UndoStack _undoStack;

		/// <summary>
		/// Gets or sets the undo stack.
		/// </summary>
		public UndoStack UndoStack
		{
			get => _undoStack;
			set
			{
				_undoStack = value;
				if (Settings != null)
				{
					Settings.UndoStack = value;
				}
				// Hands the stack to the settings and to every run, so all edits record together.
				this.ForEach(r => r.UndoStack = value);
			}
		}



		/// <summary>
		/// Gets the complete text of the paragraph.
		/// </summary>
		public string AllText => this.Select(r => r.PlainText).Aggregate(string.Empty, (l, r) => l + r);


		/// <summary>
		/// Gets the length of the text contained in the paragraph.
		/// </summary>
		public int TextLength => _runs.CountMany(r => r.Length);



		/// <summary>
		/// Gets the number of text Elements within the paragraph.
		/// </summary>
		public int RunCount => _runs.Count;



		/// <summary>
		/// Gets the text Element at the specified index.
		/// </summary>
		public RunBase this[int index] => _runs[index];



		/// <summary>
		/// Gets the paragraph setting information.
		/// </summary>
		public ParagraphSettings Settings
		{
			get => _settings;
			private set
			{
				// Unsubscribes from the old settings so they stop raising changes for this
				// paragraph.
				if (_settings != null)
				{
					_settings.PropertyChanged -= SettingsChanged;
					_settings.TabStops.TabStopsChanged -= TabStopsChanged;
				}

				_settings = value;

				if (_settings != null)
				{
					_settings.PropertyChanged += SettingsChanged;
					_settings.TabStops.TabStopsChanged += TabStopsChanged;
					// Replacement settings take on the paragraph's current undo stack.
					_settings.UndoStack = UndoStack;
				}

				OnParagraphChanged();
			}
		}



		/// <summary>
		/// Event raised when the paragraph has been modified.
		/// </summary>
		public event Action<Paragraph> ParagraphChanged;



		public Paragraph(ParagraphSettings settings)
		{
			Settings = settings;
		}



		public override int GetHashCode()
		{
			return HashCodeHelper.GenerateHashCode(new IEnumerable[] { _runs }, _settings);
		}



		public override bool Equals(object obj)
		{
			return obj is Paragraph && Equals((Paragraph)obj);
		}



		public bool Equals(Paragraph other)
		{
			return _runs.Count == other._runs.Count &&
			       _settings == other._settings &&
			       _runs.ContentsMatchExactly(other._runs);
		}



		public IEnumerator<RunBase> GetEnumerator()
		{
			return _runs.GetEnumerator();
		}



		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}



		/// <summary>
		/// Appends a text element to the end of the paragraph.
		/// </summary>
		/// <param name="run">Element to be added.</param>
		public void AddRun(RunBase run)
		{
			InsertRun(run, _runs.Count);
		}



		/// <summary>
		/// Inserts a text element at the specified index.
		/// </summary>
		public void InsertRun(RunBase run, int index)
		{
			run.RunChanged += RunChanged;
			run.UndoStack = UndoStack;
			_runs.Insert(index, run);
			// Commits after the insert; undo removes this same run, and redo inserts it again at
			// the original index.
			UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.Text), () => RemoveRun(run), () => InsertRun(run, index), null, null, true);
			OnParagraphChanged();
		}



		/// <summary>
		/// Removes the specified Element.
		/// </summary>
		public void RemoveRun(RunBase run)
		{
			RemoveRunAt(GetRunIndex(run));
		}



		/// <summary>
		/// Removes the Element at the specified index.
		/// </summary>
		public void RemoveRunAt(int index)
		{
			RunBase run = _runs[index];
			// Unsubscribes before removal so the detached run no longer notifies this paragraph.
			_runs[index].RunChanged -= RunChanged;
			_runs.RemoveAt(index);
			UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.Text), () => InsertRun(run, index), () => RemoveRunAt(index));
			OnParagraphChanged();
		}



		/// <summary>
		/// Gets the index of the specified Element in the paragraph.
		/// </summary>
		public int GetRunIndex(RunBase run)
		{
			return _runs.FindIndex(r => ReferenceEquals(r, run));
		}



		/// <summary>
		/// Clears the paragraph text and resets all formatting.
		/// </summary>
		public void Clear()
		{
			// Keeps the first run and empties it, so the paragraph needs at least one run; the
			// remaining runs are unsubscribed and dropped.
			_runs.First().Clear();
			_runs.Skip(1).ForEach(r => r.RunChanged -= RunChanged);
			_runs.RemoveRange(1, _runs.Count - 1);
			OnParagraphChanged();
		}



		/// <summary>
		/// Assigns all paragraph settings to the paragraph.
		/// </summary>
		public void AssignSettings(ParagraphSettings settings)
		{
			// Stores a clone, so later edits here do not change the caller's settings object.
			Settings = settings.Clone();
		}



		/// <summary>
		/// Applies template settings only where elements within the document are not
		/// already customised.
		/// </summary>
		public void AssignTemplateSettings(ParagraphSettings defaultSettings, ParagraphSettings templateSettings)
		{
			// Only public properties marked with TextDocumentAttribute and not set to Ignore take
			// part.
			PropertyInfo[] properties = typeof(ParagraphSettings).GetProperties(BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo property in properties.Where(x => Attribute.IsDefined(x, typeof(TextDocumentAttribute), false)))
			{
				TextDocumentAttribute attribute = Attribute.GetCustomAttribute(property, typeof(TextDocumentAttribute)) as TextDocumentAttribute;

				if (attribute.Type != TextAttributeType.Ignore)
				{
					object documentValue = property.GetValue(Settings);
					object defaultValue = property.GetValue(defaultSettings);
					object templateValue = property.GetValue(templateSettings);

					// A value still equal to the default counts as not customised and takes the
					// template value; for example, a property left at its default of 0 becomes the
					// template's 6, while a customised 4 stays 4.
					if (Equals(documentValue, defaultValue))
					{
						property.SetValue(Settings, templateValue);
					}
				}
			}
		}



		private void SettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnParagraphChanged();
		}



		private void TabStopsChanged(TabStopCollection tabStops)
		{
			OnParagraphChanged();
		}



		private void RunChanged(RunBase run)
		{
			OnParagraphChanged();
		}



		private void OnParagraphChanged()
		{
			ParagraphChanged?.Invoke(this);
		}



		public static bool operator ==(Paragraph lhs, Paragraph rhs)
		{
			return lhs.NullableEquals(rhs);
		}



		public static bool operator !=(Paragraph lhs, Paragraph rhs)
		{
			return !lhs.NullableEquals(rhs);
		}
	}
}
