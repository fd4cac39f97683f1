namespace Pro.Text
{
    /// <summary>
    /// Defines the horizontal alignment of paragraph text within its container.
    /// </summary>
    public enum ParagraphAlignment
    {
        /// <summary>
        /// The numbers are fixed. Left = 0 is the default of an uninitialized field.
        /// </summary>
        Left        = 0,
        Center      = 1,
        Right       = 2,
        Justified   = 3
    }
}
