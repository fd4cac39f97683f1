namespace Pro.Text
{
    /// <summary>
    /// Defines the visual type of underline and strikethrough bars that may be applied to textual runs.
    /// </summary>
    public enum BarType
    {
        /// <summary>
        /// Underline.ParseRawValue and GetUnderlineTypeValue map RTF words to these members. A new
        /// member needs cases there, or writing it throws.
        /// </summary>
        None        = 0,
        Solid       = 1,
        Dot         = 2,
        Dash        = 3,
        DotDash     = 4,
        DotDotDash  = 5
    }
}
