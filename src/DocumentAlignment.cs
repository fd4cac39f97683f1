namespace Pro.Text
{
    /// <summary>
    /// Defines the vertical alignment of the document within its container.
    /// </summary>
    public enum DocumentAlignment
    {
        /// <summary>
        /// Top = 0 is the default value of an uninitialized DocumentAlignment field.
        /// </summary>
        Top     = 0,
        Middle  = 1,
        Bottom  = 2
    }
}
