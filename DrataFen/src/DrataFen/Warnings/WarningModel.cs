namespace DrataFen.Warnings
{
    /// <summary>
    /// A warning shown in the main window, with the action that resolves it.
    /// </summary>
    public class WarningModel
    {
        public WarningModel(WarningType type, string message, string actionText)
        {
            Type = type;
            Message = message;
            ActionText = actionText;
        }

        public WarningType Type { get; }

        public string Message { get; }

        /// <summary>
        /// Caption of the button that performs the action.
        /// </summary>
        public string ActionText { get; }
    }
}
