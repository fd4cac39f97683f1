/*
 * Converts between the character set control words ansi, mac, pca and pc and the CharacterSet
 * enum.
 */
namespace Pro.Text.RTF.Tokens
{
	public class DefaultCharacterSet : TokenBase
	{
		#region Types

		public enum CharacterSet
		{
			ANSI,
			Mac,
			PCA,
			PC,
		}

		#endregion

		#region Constants

		/// <summary>
		/// TokenProvider anchors this pattern, so "pca" cannot be read as "pc" followed by leftover
		/// text.
		/// </summary>
		internal const string MatchPattern = @"(ansi|mac|pca|pc)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.DefaultCharacterSet; }
		}

		/// <summary>
		/// Gets or sets the default characterset.
		/// </summary>
		public CharacterSet DefaultSet { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			switch (value)
			{
				case "ansi":
					DefaultSet = CharacterSet.ANSI;
					break;
				case "mac":
					DefaultSet = CharacterSet.Mac;
					break;
				case "pca":
					DefaultSet = CharacterSet.PCA;
					break;
				case "pc":
					DefaultSet = CharacterSet.PC;
					break;
				default:
					// The pattern only admits these four words, so this throws only on direct
					// calls with other text.
					throw new System.NotSupportedException();
			}
		}

		protected internal override string ToRawValue()
		{
			switch (DefaultSet)
			{
				case CharacterSet.ANSI:
					return "ansi";
				case CharacterSet.Mac:
					return "mac";
				case CharacterSet.PCA:
					return "pca";
				case CharacterSet.PC:
					return "pc";
				default:
					// An enum value outside the four named ones makes writing throw.
					throw new System.NotSupportedException();
			}
		}

		#endregion
	}
}
