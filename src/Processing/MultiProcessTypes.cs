namespace Quest.Shared.Processing
{
    /// <summary>
    /// How MultiProcess combines the progress of its sub-jobs
    /// </summary>
    public enum MultiProcessTypes
    {
        /// <summary>
        /// One sub-job after another, each a share of its weight over the total weight.
        /// </summary>
        StepByStep,
        /// <summary>
        /// One sub-job after another, each up to its cumulative percent limit.
        /// </summary>
        StepByStepPercentLimit,
        /// <summary>
        /// All sub-jobs at once, their percents weighted.
        /// </summary>
        Parallel
    }
}
