using System;
using System.ComponentModel;
using System.Reflection;

namespace Pro.Common.Utility
{
	/// <summary>
	/// Extensions that read values back from strings and attributes from enum members.
	/// </summary>
	public static class MiscExtensions
	{
		/// <summary>
		/// Reads back a bool written with <see cref="bool.ToString()"/> ("True" or "False", in any
		/// case).
		/// </summary>
		public static bool Decode(this string value) => bool.Parse(value);

		/// <summary>
		/// Returns the text of the <see cref="DescriptionAttribute"/> of the enum member, or the
		/// member's name when it has none.
		/// </summary>
		public static string GetEnumDescription(this Enum value)
			=> value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();

		/// <summary>
		/// Returns the attribute of type <typeparamref name="TAttribute"/> of the enum member, or
		/// null when it has none.
		/// </summary>
		public static TAttribute GetAttribute<TEnum, TAttribute>(this TEnum value) where TEnum : Enum where TAttribute : Attribute
			=> typeof(TEnum).GetField(value.ToString())?.GetCustomAttribute<TAttribute>();
	}
}
