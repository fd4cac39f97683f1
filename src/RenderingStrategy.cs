namespace Pro.Text
{
    /// <summary>
    /// Defines the strategy that will be applied when rendering word processing content (such as prepopulating character
    /// size glyphs and ligatures).
    /// </summary>
    public enum RenderingStrategy
    {
        /// <summary>
        /// Auto = 0 makes it the default. The other two members force one strategy whatever the
        /// amount of content.
        /// </summary>
        Auto        = 0,    // cache based on volume of content (set by default)
        Cached      = 1,    // enforce cached render
        Immediate   = 2     // enforce immediate render
    }
}
