using System.Collections.Generic;

namespace Pro.Common.Components.Reversibility
{
	/// <summary>
	/// An undo action identified by a tag, usually an enum member naming the kind of change. Two
	/// tagged actions match when their tags are equal.
	/// </summary>
	/// <typeparam name="TTag">The type of the tag.</typeparam>
	public class TaggedUndoAction<TTag> : IUndoAction
	{
		private readonly TTag _tag;

		/// <summary>
		/// Creates an action with the given tag.
		/// </summary>
		/// <param name="tag">The tag that identifies the kind of change.</param>
		/// <param name="isDistinct">
		/// True (the default) when each change made with this action is an undo step of its own;
		/// false when consecutive changes with a matching action merge into one step, see
		/// <see cref="IUndoAction.IsDistinct"/>.
		/// </param>
		public TaggedUndoAction(TTag tag, bool isDistinct = true)
		{
			_tag = tag;
			IsDistinct = isDistinct;
		}

		/// <inheritdoc/>
		public bool IsDistinct { get; }

		/// <summary>
		/// Equal when <paramref name="obj"/> is a tagged action with an equal tag.
		/// </summary>
		public override bool Equals(object obj) => obj is TaggedUndoAction<TTag> other && EqualityComparer<TTag>.Default.Equals(_tag, other._tag);

		/// <summary>
		/// The hash of the tag, so matching actions hash alike.
		/// </summary>
		public override int GetHashCode() => EqualityComparer<TTag>.Default.GetHashCode(_tag);
	}
}
