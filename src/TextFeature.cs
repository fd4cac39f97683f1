using System;

namespace Pro.Text
{
    /// <summary>	Values that represent features to apply to textual content.  </summary>
    [Flags]
    internal enum TextFeature
    {
        /// <summary>
        /// Flag values are powers of two so they can be combined. For example, Kerning |
        /// TabularNumbers = 5, and None = 0 means no features.
        /// </summary>
        None                = 0,
        Kerning             = 1,
        SmallCaps           = 2,
        TabularNumbers      = 4
    }
}
