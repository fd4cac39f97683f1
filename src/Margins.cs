/*
 * Holds four margin values that raise property change notifications. When an undo stack is set,
 * each change is recorded as a tagged undo action naming the property, with its old and new
 * values. Equality and hashing compare only the four values, so the undo stack plays no part in
 * them. Clone writes the backing fields directly, so cloning raises no notification, records no
 * undo entry, and leaves the clone without an undo stack.
 */
using System;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;

namespace Pro.Text
{
	/// <summary>
	/// Represents the margins surrounding a text flow.
	/// </summary>
	public class Margins : NotifyPropertyChangedBase, IEquatable<Margins>, ICloneable<Margins>
	{
		private double _left;
		private double _top;
		private double _right;
		private double _bottom;



		/// <summary>
		/// Gets or sets the undo stack.
		/// </summary>
		public UndoStack UndoStack {get; set;}



		public double Left
		{
			get => _left;
			// The callback receives the old and new values. Because of the null-conditional call,
			// no undo entry is recorded while UndoStack is null; the other three margins follow
			// the same pattern.
			set =>this.SetValue(nameof(Left), ref _left, value, (o, n) => UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.LeftMargin), this, nameof(Left), o, n));
		}



		public double Top
		{
			get => _top;
			set => this.SetValue(nameof(Top), ref _top, value, (o, n) => UndoStack?.Commit(
				new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.TopMargin), this, nameof(Top), o, n));
		}



		public double Right
		{
			get => _right;
			set => this.SetValue(nameof(Right), ref _right, value, (o, n) => UndoStack?.Commit(
				new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.RightMargin), this, nameof(Right), o, n));
		}



		public double Bottom
		{
			get => _bottom;
			set => this.SetValue(nameof(Bottom), ref _bottom, value, (o, n) => UndoStack?.Commit(
				new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.BottomMargin), this, nameof(Bottom), o, n));
		}



		public override int GetHashCode()
		{
			// Uses the same four fields that Equals compares, so equal margins produce equal hash
			// codes.
			return HashCodeHelper.GenerateHashCode(_left, _top, _right, _bottom);
		}



		public override bool Equals(object obj)
		{
			return obj is Margins && Equals(obj as Margins);
		}



		public bool Equals(Margins other)
		{
			// Doubles are compared exactly, so margins that differ only by a rounding amount are
			// unequal.
			return _left == other._left &&
				   _top == other._top &&
				   _right == other._right &&
				   _bottom == other._bottom;
		}



		public Margins Clone()
		{
			return new Margins
			{
				_left = _left,
				_top = _top,
				_right = _right,
				_bottom = _bottom
			};
		}



		public static bool operator ==(Margins lhs, Margins rhs)
		{
			return lhs.NullableEquals(rhs);
		}



		public static bool operator !=(Margins lhs, Margins rhs)
		{
			return !lhs.NullableEquals(rhs);
		}
	}
}
