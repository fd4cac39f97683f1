namespace Pro.Text
{
    /// <summary>
    /// Separator strings offered by default, each symbol padded with two spaces on both sides.
    /// </summary>
    public static class Delimiters
    {
        /// <seealso href="https://unicode-table.com/en/blocks/geometric-shapes/">Unicode Table - Geometric Shapes</seealso>
        /// <seealso href="https://unicode-table.com/en/blocks/number-forms/">Unicode Table - Number Forms</seealso>
        /// <seealso href="https://unicode-table.com/en/blocks/dingbats/">Unicode Table - Dingbats</seealso>
        /// <seealso href="https://unicode-table.com/en/blocks/miscellaneous-symbols/">Unicode Table - Miscellaneous Symbols</seealso>
        public static string[] Default => new string[]
        {
            "  •  ",
            "  ◦  ",
            "  ◆  ",
            "  ◇  ",
            "  ★  ",
            "  ☆  ",
            "  ✦  ",
            "  ✧  ",
            "  ✪  ",
            "  ❋  ",
        };
    }
}
