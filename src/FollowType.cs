namespace Pro.Text
{
    /// <summary>
    /// Defines the behavior that is applied to list markers at an indented level when followed by arbitrary text.
    /// </summary>
    public enum FollowType
    {
        /// <summary>
        /// The numbers are fixed, so the enum can be stored as an integer. Each member stands for
        /// the separator written after a list marker.
        /// </summary>
        Nothing     = 0,    // no effect - equal to nil string
        Space       = 1,    // space character - equal to a space (" ")
        Tab         = 2     // tab character - equal to a tab ("\t")
    }
}
