namespace Pro.Text
{
    /// <summary>
    /// Defines the behavior that is applied when non-whitespace text immediately follows a tab character.
    /// </summary>
    public enum TabStopType
    {
        /// <summary>
        /// Left = 0 is the default. The numbers are fixed, so reordering the names does not change
        /// the stored values.
        /// </summary>
        Left    = 0,
        Right   = 1,
        Center  = 2,
        Decimal = 3
    }
}
