using System;

namespace Pro.Common.Components.Reversibility
{
	/// <summary>
	/// Turns tags into undo actions.
	/// </summary>
	public static class TagExtensions
	{
		/// <summary>
		/// Creates a <see cref="TaggedUndoAction{TTag}"/> for <paramref name="tag"/>; see its
		/// constructor for <paramref name="isDistinct"/>.
		/// </summary>
		public static TaggedUndoAction<TTag> ToAction<TTag>(this TTag tag, bool isDistinct = true) where TTag : Enum
			=> new TaggedUndoAction<TTag>(tag, isDistinct);
	}
}
