/*
 * Holds page-level text settings and reports any change through the single SettingsChanged event,
 * including changes inside its Margins, Shadow and ChordPro parts. When an UndoStack is set,
 * Alignment, Transform, TransformDelimiter and ScaleMode record each change on it; LayoutWidth
 * only raises the event. Clone builds a copy with cloned parts, and equality compares every
 * setting.
 */
using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System;

namespace Pro.Text
{
	public class TextDocumentSettings : NotifyPropertyChangedBase, IEquatable<TextDocumentSettings>, ICloneable<TextDocumentSettings>
	{
		#region Constants
		public const double DefaultLayoutWidth = 612.0;
		#endregion

		#region Fields
		DocumentAlignment _alignment;
		double _layoutWidth = DefaultLayoutWidth;
		TextTransform _transform;
		string _transformDelimiter;
		ScaleMode _scaleMode;

		UndoStack _undoStack;
		#endregion

		#region Properties

		public DocumentAlignment Alignment
		{
			get => _alignment;
			// The callback gets the old and new values; these are committed to the undo stack, if
			// there is one, before listeners hear of the change.
			set => SetValue(nameof(Alignment), ref _alignment, value, (o, n) =>
			{
				UndoStack?.Commit(UndoActionTypes.DocumentAlignment.ToAction(), this, nameof(Alignment), o, n);
				OnSettingsChanged();
			});
		}

		public double LayoutWidth
		{
			get => _layoutWidth;
			// Unlike the other settings, width changes are not committed to the undo stack.
			set => SetValue(nameof(LayoutWidth), ref _layoutWidth, value, OnSettingsChanged);
		}

		public TextTransform Transform
		{
			get => _transform;
			set => SetValue(nameof(Transform), ref _transform, value, (o, n) =>
			{
				UndoStack?.Commit(UndoActionTypes.DocumentTransform.ToAction(), this, nameof(Transform), o, n);
				OnSettingsChanged();
			});
		}

		public string TransformDelimiter
		{
			get => _transformDelimiter;
			set => SetValue(nameof(TransformDelimiter), ref _transformDelimiter, value, (o, n) =>
			{
				UndoStack?.Commit(UndoActionTypes.DocumentTransformDelimiter.ToAction(), this, nameof(TransformDelimiter), o, n);
				OnSettingsChanged();
			});
		}

		public ScaleMode ScaleMode
		{
			get => _scaleMode;
			set => SetValue(nameof(ScaleMode), ref _scaleMode, value, (o, n) =>
			{
				UndoStack?.Commit(UndoActionTypes.DocumentScaleBehavior.ToAction(), this, nameof(ScaleMode), o, n);
				OnSettingsChanged();
			});
		}

		public Margins Margins { get; }
		public Shadow Shadow { get; }
		public ChordPro ChordPro { get; }

		public UndoStack UndoStack
		{
			get => _undoStack;
			// Assigning the stack hands the same instance, or null, to the three parts, so their
			// own changes land on this document's stack.
			set => _undoStack =
				Margins.UndoStack =
				Shadow.UndoStack =
				ChordPro.UndoStack = value;
		}
		#endregion

		#region Events
		public event Action SettingsChanged;
		#endregion

		/// <summary>
		/// Defaults are middle alignment, no transform, the first default delimiter and no scaling;
		/// layout width keeps its field initializer value.
		/// </summary>
		public TextDocumentSettings()
			: this(DocumentAlignment.Middle,
				  TextTransform.None,
				  Delimiters.Default[0],
				  ScaleMode.None)
		{ }

		public TextDocumentSettings(DocumentAlignment alignment, TextTransform transform, string transformDelimiter, ScaleMode scaleMode, Margins margins = null, Shadow shadow = null, ChordPro chordPro = null)
		{
			_alignment = alignment;
			_transform = transform;
			_transformDelimiter = transformDelimiter;
			_scaleMode = scaleMode;

			// A passed-in part is used as is, not copied; its property changes are forwarded as
			// SettingsChanged.
			Margins = margins ?? new Margins();
			Margins.PropertyChanged += (s, e) => OnSettingsChanged();

			Shadow = shadow ?? new Shadow();
			Shadow.PropertyChanged += (s, e) => OnSettingsChanged();

			ChordPro = chordPro ?? new ChordPro();
			ChordPro.PropertyChanged += (s, e) => OnSettingsChanged();
		}

		/// <summary>
		/// Parts are cloned so the copy and the original never share Margins, Shadow or ChordPro,
		/// and their events stay separate. This document's copy starts without an undo stack.
		/// </summary>
		TextDocumentSettings(TextDocumentSettings settings)
			: this(settings.Alignment,
				  settings.Transform,
				  settings.TransformDelimiter,
				  settings.ScaleMode,
				  settings.Margins.Clone(),
				  settings.Shadow.Clone(),
				  settings.ChordPro.Clone())
		{
			// Layout width has no constructor parameter, so it is copied directly.
			_layoutWidth = settings._layoutWidth;
		}


		/// <summary>
		/// Worked out on each call, so it follows property changes; LayoutWidth is not part of the
		/// hash, although Equals compares it.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCodeHelper.GenerateHashCode(_alignment, _transform, _transformDelimiter, _scaleMode, Margins, Shadow, ChordPro);
		}
		public override bool Equals(object obj) => obj is TextDocumentSettings asDoc && Equals(asDoc);
		/// <summary>
		/// Parts are compared with their == operators, so the result depends on how those types
		/// define equality.
		/// </summary>
		public bool Equals(TextDocumentSettings other)
			=> _alignment == other._alignment
			&& _scaleMode == other._scaleMode
			&& _transform == other._transform
			&& _transformDelimiter == other._transformDelimiter
			&& _layoutWidth == other._layoutWidth

			&& Margins == other.Margins
			&& Shadow == other.Shadow
			&& ChordPro == other.ChordPro;
		public TextDocumentSettings Clone()
			=> new TextDocumentSettings(this);

		private void OnSettingsChanged()
			=> SettingsChanged?.Invoke();

		public static bool operator ==(TextDocumentSettings lhs, TextDocumentSettings rhs) => lhs.NullableEquals(rhs);
		public static bool operator !=(TextDocumentSettings lhs, TextDocumentSettings rhs) => !lhs.NullableEquals(rhs);
	}
}
