namespace Pro.Text
{
    /// <summary>
    /// Defines how layout proceeds when text overflows its allocated container.
    /// </summary>
    public enum OverflowMode
    {
        /// <summary>
        /// Continue = 0 is the default, so layout goes on past the container unless Stop or
        /// StopWithSingleLinePadding is chosen.
        /// </summary>
        Continue                    = 0,
        Stop                        = 1,
        StopWithSingleLinePadding   = 2
    }
}
