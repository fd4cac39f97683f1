namespace Pro.Text
{
    /// <summary>
    /// Defines the visual appearance of underline and strikethrough bars that may be applied to textual runs.
    /// </summary>
    public enum BarStyle
    {
        /// <summary>
        /// The explicit numbers fix the integer behind each style. Renumbering changes the meaning
        /// of any integer already converted from this enum.
        /// </summary>
        None    = 0,
        Single  = 1,
        Thick   = 2,
        Double  = 3
    }
}
