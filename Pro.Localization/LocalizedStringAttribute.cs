using System;

namespace Pro.Localization
{
	/// <summary>
	/// Names the key of the localized display text of an enum member.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class LocalizedStringAttribute : Attribute
	{
		/// <summary>
		/// Marks the member with its localization key.
		/// </summary>
		/// <param name="key">The key of the localized string.</param>
		public LocalizedStringAttribute(string key)
		{
			Key = key;
		}

		/// <summary>
		/// Gets the key of the localized string.
		/// </summary>
		public string Key { get; }
	}
}
