namespace Pro.Text
{
    /// <summary>
    /// Defines the type of content that can occupy a textual run.
    /// </summary>
    public enum RunType
    {
        /// <summary>
        /// Text = 0 is the default, so a run is treated as text unless it is marked as a tab.
        /// </summary>
        Text    = 0,
        Tab     = 1
    }
}
