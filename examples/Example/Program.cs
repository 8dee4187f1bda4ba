/*
 * Runs a four-file copy job through ExceptionProcessor on the calling thread and prints each
 * overall percent and status text of a StepByStep MultiProcess. The scan and copy steps are
 * weighted 1 to 3, so the scan fills the first quarter of the total.
 */
using System;
using Quest.Shared.Processing;

namespace Example
{
    /// <summary>
    /// Runs a two-step job through ExceptionProcessor.BeginProcess and prints its progress.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var progress = new MultiProcess(MultiProcessTypes.StepByStep);
            progress.PercentChange += (sender, e) => Console.WriteLine("{0}%", e.Percent);
            progress.TextCallBack += (sender, e) => Console.WriteLine(e.Text);

            // The trailing 4 reaches CopyFiles as args[0].
            ExceptionProcessor.BeginProcess("copy files", CopyFiles, progress, 4);
        }

        /// <summary>
        /// Scans the files, weight 1, then copies them, weight 3.
        /// </summary>
        private static void CopyFiles(ICallBack callback, object[] args)
        {
            var files = (int)args[0];
            var progress = (MultiProcess)callback;
            progress.AddRangeProcess(1, 3);
            progress.BeginProcess();

            var scan = progress.NextProcess();
            scan.SendTextCallBack("Scanning " + files + " files");
            scan.SendPercentCallBack(100);

            var copy = progress.NextProcess();
            copy.SendTextCallBack("Copying " + files + " files");
            for (int i = 1; i <= files; i++)
            {
                // Multiplying before dividing keeps integer division exact enough: four files give
                // 25, 50, 75 and 100, and with zero files the loop never runs, so nothing divides
                // by zero.
                copy.SendPercentCallBack(100 * i / files);
            }

            progress.EndProcess();
        }
    }
}
