namespace Quest.Shared.Processing
{
    /// <summary>
    /// Suspends and resumes a running job.
    /// </summary>
    public interface ICanceling
    {
        /// <summary>
        /// Holds the job at its next CheckSuspend until Resume is called.
        /// </summary>
        void Suspend();

        /// <summary>
        /// Lets a suspended job go on.
        /// </summary>
        void Resume();

        /// <summary>
        /// Blocks the calling thread while the job is suspended.
        /// </summary>
        void CheckSuspend();
    }
}
