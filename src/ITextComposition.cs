using System;

namespace Pro.Text
{
    /// <summary>
    /// Provides interaction between the host application and an in-progress text composition event.
    /// </summary>
    public interface ITextComposition
    {
        /// <summary>
        /// Occurs when the text composition has first started processing.
        /// </summary>
        event Action Started;

        /// <summary>
        /// Occurs when the text composition is updated with new characters.
        /// </summary>
        event Action<string> Updated;

        /// <summary>
        /// Occurs when the text composition has completed processing.
        /// </summary>
        event Action<string> Complete;

        /// <summary>
        /// Instructs the text composition to set focus to its associated UI element.
        /// </summary>
        void SetFocus();

        /// <summary>
        /// Instructs the text composition to cancel itself and release its resources.
        /// </summary>
        void Cancel();
    }
}
