namespace Quest.Shared.Processing
{
    /// <summary>
    /// Kind of a message sent through a callback
    /// </summary>
    public enum CallBackMessageTypes
    {
        Information,
        Warning,
        Error
    }
}
