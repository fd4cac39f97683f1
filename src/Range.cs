using System;
using Pro.Common.Utility;

namespace Pro.Text
{
	/// <summary>
	/// A range of character indices in a document, from Start up to End.
	/// </summary>
	public struct Range : IEquatable<Range>
	{
		#region Constructors

		/// <summary>
		/// Creates an empty range that starts and ends at the given index, i.e. a caret position.
		/// </summary>
		/// <param name="index">The character index.</param>
		public Range(int index) : this(index, index) { }

		/// <summary>
		/// Creates a range from the given start index to the given end index.
		/// </summary>
		/// <param name="start">The start index.</param>
		/// <param name="end">The end index.</param>
		public Range(int start, int end)
		{
			Start = start;
			End = end;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Stands for the whole document. This is a sentinel, not real indices: users expand it
		/// to the actual extent (TextDocument.EntireRange) before use.
		/// </summary>
		public static Range All { get; } = new Range(int.MinValue, int.MaxValue);

		/// <summary>
		/// An empty range at index 0, e.g. the word found in a document with no characters.
		/// </summary>
		public static Range Empty { get; } = new Range(0, 0);

		/// <summary>Gets the start index.</summary>
		public int Start { get; }

		/// <summary>Gets the end index.</summary>
		public int End { get; }

		/// <summary>Gets a value indicating whether this range covers characters, i.e. is not a single caret position.</summary>
		public bool IsSelection => Start != End;

		#endregion

		#region Equality

		/// <summary>
		/// Two ranges are equal when their starts and ends are.
		/// </summary>
		public bool Equals(Range other) => Start == other.Start && End == other.End;

		/// <summary>
		/// Two ranges are equal when their starts and ends are.
		/// </summary>
		public override bool Equals(object obj) => obj is Range other && Equals(other);

		/// <summary>
		/// Hashes the start and end, which Equals compares.
		/// </summary>
		public override int GetHashCode() => HashCodeHelper.GenerateHashCode(Start, End);

		/// <summary>
		/// Compares the starts and ends of two ranges.
		/// </summary>
		public static bool operator ==(Range lhs, Range rhs) => lhs.Equals(rhs);

		/// <summary>
		/// Compares the starts and ends of two ranges.
		/// </summary>
		public static bool operator !=(Range lhs, Range rhs) => !lhs.Equals(rhs);

		#endregion
	}
}
