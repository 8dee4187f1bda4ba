namespace Quest.Shared.Processing
{
    /// <summary>
    /// Whether a MultiProcess run is active
    /// </summary>
    public enum MultiProcessStatuses
    {
        None,
        Processing
    }
}
