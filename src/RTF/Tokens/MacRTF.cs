/*
 * Holds the number after the cocoartf control word, parsed as int and written back in decimal.
 */
using System;

namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes Mac-generated RTF.
	/// </summary>
	public class MacRTF : TokenBase
	{
		#region Constants

		/// <summary>
		/// Only unsigned digits match; a number beyond int range makes int.Parse throw
		/// OverflowException.
		/// </summary>
		internal const string MatchPattern = @"cocoartf([0-9]+)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.MacRTF; }
		}

		public int Index { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			Index = int.Parse(value);
		}

		protected internal override string ToRawValue()
		{
			return $"cocoartf{Index.ToString()}";
		}

		#endregion
	}
}
