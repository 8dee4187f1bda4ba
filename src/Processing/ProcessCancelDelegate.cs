namespace Quest.Shared.Processing
{
    /// <summary>
    /// Returns true when the job is to be cancelled.
    /// </summary>
    public delegate bool ProcessCancelDelegate();
}
