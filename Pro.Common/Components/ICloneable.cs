namespace Pro.Common.Components
{
	/// <summary>
	/// An object that can make a copy of itself.
	/// </summary>
	/// <typeparam name="T">The type of the copy.</typeparam>
	public interface ICloneable<T>
	{
		/// <summary>
		/// Creates a copy of this instance.
		/// </summary>
		T Clone();
	}
}
