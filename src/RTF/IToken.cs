namespace Pro.Text.RTF
{
    /// <summary>
    /// Implemented by objects which represent a particular kind of RTF content.
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// Gets the <see cref="TokenType"/> associated with the object.
        /// </summary>
        TokenType TokenType { get; }

        /// <summary>
        /// Gets a value indicating whether this object represents a <see cref="PlainText"/> token.
        /// </summary>
        bool IsText { get; }
    }
}
