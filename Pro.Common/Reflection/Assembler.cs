using System;

namespace Pro.Common.Reflection
{
	/// <summary>
	/// Creates objects from their types.
	/// </summary>
	public static class Assembler
	{
		/// <summary>
		/// Creates an instance of <paramref name="type"/> through its parameterless constructor,
		/// public or not.
		/// </summary>
		public static object Construct(Type type) => Activator.CreateInstance(type, true);
	}
}
