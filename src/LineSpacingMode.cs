namespace Pro.Text
{
    /// <summary>
    /// Defines the mode by which line spacing is applied within the document.
    /// </summary>
    public enum LineSpacingMode
    {
        /// <summary>
        /// The numbers are fixed. Absolute = 0 is the default of an uninitialized field.
        /// </summary>
        Absolute    = 0,
        Relative    = 1,
        Multiple    = 2
    }
}
