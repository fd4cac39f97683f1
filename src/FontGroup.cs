/*
 * Groups fonts under a system name and a display name, all set once by internal code.
 */
using Pro.Common.Collections;

namespace Pro.Text
{
	public class FontGroup
	{
		public string SystemName { get; }
		public string DisplayName { get; }
		public Font[] Fonts { get; }

		internal FontGroup(string systemName, string displayName, Font[] fonts)
		{
			SystemName = systemName;
			DisplayName = displayName;
			Fonts = fonts;
		}
	}
}
