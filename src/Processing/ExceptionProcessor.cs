using System;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// Runs named jobs on the calling thread.
    /// </summary>
    public static class ExceptionProcessor
    {
        /// <summary>
        /// Creates a Process and runs it. An exception of the job comes out wrapped in a
        /// CallStackSaverException, which keeps the original with its stack trace.
        /// </summary>
        public static void BeginProcess(string name, ProcessCallBackWithArgsDelegate method, ICallBack callback, params object[] args)
        {
            var process = new Process(name, method, callback, args);
            try
            {
                process.Begin();
            }
            catch (Exception ex)
            {
                throw new CallStackSaverException(ex);
            }
        }
    }
}
