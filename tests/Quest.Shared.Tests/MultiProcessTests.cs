/*
 * Checks how MultiProcess folds the percents of weighted sub-jobs into one overall percent for
 * each MultiProcessTypes value, and that sub-jobs pass on text, messages and cancel.
 */
using System;
using System.Collections.Generic;
using Quest.Shared.Processing;
using Xunit;

namespace Quest.Shared.Tests
{
    public class MultiProcessTests
    {
        private static MultiProcess Start(MultiProcessTypes type, List<int> percents, params int[] factors)
        {
            var multiProcess = new MultiProcess(type);
            // Subscribing before BeginProcess lets the list catch the 0 that BeginProcess reports.
            multiProcess.PercentChange += (sender, e) => percents.Add(e.Percent);
            multiProcess.AddRangeProcess(factors);
            multiProcess.BeginProcess();
            return multiProcess;
        }

        [Fact]
        public void StepByStepWeighsEachStep()
        {
            var percents = new List<int>();
            var multiProcess = Start(MultiProcessTypes.StepByStep, percents, 1, 3);

            // Weights 1 and 3 total 4: the first step done gives 1/4 = 25, and the second at 50
            // adds 3/4 of 50 = 37.5, so 62.5 truncates to 62. NextProcess returns null past the
            // last step.
            multiProcess.NextProcess().SendPercentCallBack(100);
            Assert.Equal(25, multiProcess.CurrentPercent);
            multiProcess.NextProcess().SendPercentCallBack(50);
            Assert.Equal(62, multiProcess.CurrentPercent);
            Assert.Null(multiProcess.NextProcess());
            multiProcess.EndProcess();

            Assert.Equal(new[] { 0, 25, 62, 100 }, percents);
        }

        [Fact]
        public void StepByStepPercentLimitMapsEachStepOntoItsRange()
        {
            var percents = new List<int>();
            var multiProcess = Start(MultiProcessTypes.StepByStepPercentLimit, percents, 30, 100);

            // Limits 30 and 100 give ranges 0 to 30 and 30 to 100: the first step done reaches 30,
            // the second at half reaches 30 + 70 / 2 = 65.
            multiProcess.NextProcess().SendPercentCallBack(100);
            Assert.Equal(30, multiProcess.CurrentPercent);
            multiProcess.NextProcess().SendPercentCallBack(50);
            Assert.Equal(65, multiProcess.CurrentPercent);

            var byIndex = Start(MultiProcessTypes.StepByStepPercentLimit, new List<int>(), 30, 100);
            // Reporting through the indexer after one NextProcess still maps sub-job 1 onto its
            // own range of 30 to 100.
            byIndex.NextProcess();
            byIndex[1].SendPercentCallBack(50);
            Assert.Equal(65, byIndex.CurrentPercent);
        }

        [Fact]
        public void ParallelWeighsAllSubJobsAtOnce()
        {
            var percents = new List<int>();
            var multiProcess = Start(MultiProcessTypes.Parallel, percents, 1, 3);

            // Parallel applies the same 1-to-3 weights to all sub-jobs at once, reached by index,
            // and has no step order, so NextProcess throws.
            multiProcess[0].SendPercentCallBack(100);
            Assert.Equal(25, multiProcess.CurrentPercent);
            multiProcess[1].SendPercentCallBack(50);
            Assert.Equal(62, multiProcess.CurrentPercent);
            Assert.Throws<NotSupportedException>(() => multiProcess.NextProcess());
        }

        [Fact]
        public void SubJobsPassOnTextMessagesAndCancel()
        {
            var multiProcess = Start(MultiProcessTypes.StepByStep, new List<int>(), 1, 1);
            string text = null;
            CallBackMessage message = null;
            multiProcess.TextCallBack += (sender, e) => text = e.Text;
            multiProcess.MessageCallBack += (sender, e) => message = e.Message;
            var step = multiProcess.NextProcess();

            step.SendTextCallBack("copying");
            multiProcess[1].SendMessageCallBack(CallBackMessageTypes.Error, "failed");
            Assert.Equal("copying", text);
            Assert.Equal(CallBackMessageTypes.Error, message.Type);
            Assert.Equal("failed", message.Message);

            Assert.False(step.IsAborted);
            // A cancel delegate set on the MultiProcess after the sub-jobs exist still reaches
            // them.
            multiProcess.ProcessCancel = () => true;
            Assert.True(step.IsAborted);
            Assert.True(multiProcess[1].IsAborted);

            // A Parallel MultiProcess with no sub-jobs cannot begin.
            Assert.Throws<ApplicationException>(() => new MultiProcess(MultiProcessTypes.Parallel).BeginProcess());
        }
    }
}
