namespace Pro.Text.RTF
{
	/// <summary>
	/// Provides a base class for higher-level tokens.
	/// </summary>
	public abstract class TokenBase : IToken
	{
		#region IToken Members

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public abstract TokenType TokenType { get; }

		/// <summary>
		/// Gets whether this token contains text.
		/// </summary>
		public virtual bool IsText
		{
			get { return false; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Converts this token to its equivalent raw value.
		/// </summary>
		/// <returns>The RTF code.</returns>
		protected internal abstract string ToRawValue();

		/// <summary>
		/// Parses the specified raw data.
		/// </summary>
		/// <param name="value">The data to parse.</param>
		/// <param name="unconsumedData">The unconsumed data left over from the string.</param>
		protected internal virtual void ParseRawValue(string value, string[] additionalValues, out string unconsumedData)
		{
			// The default consumes the whole match, so no text is left over for the caller to
			// re-read.
			unconsumedData = string.Empty;
			ParseRawValue(value, additionalValues);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses the specified raw data.
		/// </summary>
		/// <param name="value">The data to parse.</param>
		protected virtual void ParseRawValue(string value, string[] additionalValues)
		{
			// Token classes whose pattern has a capture group must override this, or parsing a
			// match throws.
			throw new System.NotSupportedException();
		}

		#endregion
	}
}
