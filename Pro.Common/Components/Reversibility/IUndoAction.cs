namespace Pro.Common.Components.Reversibility
{
	/// <summary>
	/// The kind of change that an <see cref="UndoStack"/> step is recorded under. Two steps have a
	/// matching action when their actions are equal by <see cref="object.Equals(object)"/>.
	/// </summary>
	public interface IUndoAction
	{
		/// <summary>
		/// Gets whether each change committed with this action outside a group starts an undo step
		/// of its own. When false, such a change merges into the top step whenever that step's
		/// action matches, as though it were committed with mergeIfTopActionMatches.
		/// </summary>
		bool IsDistinct { get; }
	}
}
