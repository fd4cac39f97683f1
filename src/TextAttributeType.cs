namespace Pro.Text
{
    /// <summary>
    /// Defines the known types of textual attributes.
    /// </summary>
    public enum TextAttributeType
    {
        /// <summary>
        /// The trailing comments give the payload type each attribute carries. Ignore is distinct
        /// from None, because it marks an attribute that must be skipped instead of one that has no
        /// value.
        /// </summary>
        None            = 0,    // nil value
        Ignore          = 1,    // a special value indicating that this attribute should not be acted upon
        CharacterSize   = 2,    // single float (CGFloat)
        Fill            = 3,    // IFill implementation
        Font            = 4,    // IFont implementation
        StrokeColor     = 5,    // IColor implementation
        TabStops        = 6     // ITabStop array
    }
}
