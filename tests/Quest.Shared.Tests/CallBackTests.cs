/*
 * Checks CallBack and MultiCallBack: which percents reach PercentChange, how a dynamic right
 * border rescales, that texts and messages arrive intact, and how ProcessCancel and Suspend
 * interact across threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Quest.Shared.Processing;
using Xunit;

namespace Quest.Shared.Tests
{
    public class CallBackTests
    {
        /// <summary>
        /// Upper bound for waits that must succeed; waits that must time out use 300 ms instead.
        /// </summary>
        private static readonly TimeSpan ms_wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void PercentChangeReportsGrowingProgressAndDynamicBorderRescales()
        {
            var callback = new CallBack();
            var percents = new List<int>();
            callback.PercentChange += (sender, e) => percents.Add(e.Percent);

            // BeginProcess reports 0 and EndProcess 100; the repeated 40 and the lower 20 raise no
            // event, so only rises are reported.
            callback.BeginProcess();
            callback.SendPercentCallBack(40);
            callback.SendPercentCallBack(40);
            callback.SendPercentCallBack(20);
            callback.EndProcess();
            Assert.Equal(new[] { 0, 40, 100 }, percents);

            // The argument 10 makes the right border dynamic with step 10: reaching 100 moves it
            // to 110, and 100 of 110 truncates to 90; sending 110 then shows 91, so the shown
            // percent keeps rising below 100 until EndProcess sets it.
            var dynamic = new CallBack(10);
            dynamic.BeginProcess();
            dynamic.SendPercentCallBack(100);
            Assert.Equal(110, dynamic.RightBorder);
            Assert.Equal(90, dynamic.CurrentPercent);
            dynamic.SendPercentCallBack(110);
            Assert.Equal(91, dynamic.CurrentPercent);
            dynamic.EndProcess();
            Assert.Equal(100, dynamic.CurrentPercent);
        }

        [Fact]
        public void TextAndMessagesAreRaised()
        {
            var callback = new CallBack();
            string text = null;
            CallBackMessage message = null;
            callback.TextCallBack += (sender, e) => text = e.Text;
            callback.MessageCallBack += (sender, e) => message = e.Message;

            callback.SendTextCallBack("loading");
            var state = new object();
            callback.SendMessageCallBack(CallBackMessageTypes.Warning, "disk low", state, 7);

            Assert.Equal("loading", text);
            Assert.Equal(CallBackMessageTypes.Warning, message.Type);
            Assert.Equal("disk low", message.Message);
            Assert.Same(state, message.State);
            Assert.Equal(7, message.SubType);
        }

        [Fact]
        public void CancelFollowsProcessCancelAndSuspendHoldsReportsUntilResumeOrCancel()
        {
            var callback = new CallBack();
            Assert.False(callback.IsAborted);
            bool cancel = false;
            callback.ProcessCancel = () => cancel;
            // The delegate is read on every IsAborted access, so flipping the captured flag flips
            // the result.
            Assert.False(callback.IsAborted);
            cancel = true;
            Assert.True(callback.IsAborted);

            var suspended = new CallBack();
            var reported = new ManualResetEventSlim();
            suspended.PercentChange += (sender, e) => reported.Set();
            suspended.Suspend();
            // While suspended, SendPercentCallBack blocks its thread, so the 300 ms wait must time
            // out and Resume lets the report through. Background threads keep a hung report from
            // keeping the test process alive.
            new Thread(() => suspended.SendPercentCallBack(10)) { IsBackground = true }.Start();
            Assert.False(reported.Wait(300));
            suspended.Resume();
            Assert.True(reported.Wait(ms_wait));

            var cancelled = new CallBack();
            bool cancelRequested = false;
            bool aborted = false;
            var checkedAbort = new ManualResetEventSlim();
            cancelled.ProcessCancel = () => Volatile.Read(ref cancelRequested);
            cancelled.Suspend();
            // IsAborted on a suspended callback blocks until ProcessCancel returns true, then
            // reports true; Volatile makes the flag written here visible to that thread.
            new Thread(() => { aborted = cancelled.IsAborted; checkedAbort.Set(); }) { IsBackground = true }.Start();
            Assert.False(checkedAbort.Wait(300));
            Volatile.Write(ref cancelRequested, true);
            Assert.True(checkedAbort.Wait(ms_wait));
            Assert.True(aborted);
        }

        [Fact]
        public void MultiCallBackFansOutToEveryCallBack()
        {
            var first = new CallBack();
            var second = new CallBack();
            var texts = new List<string>();
            first.TextCallBack += (sender, e) => texts.Add("first " + e.Text);
            second.TextCallBack += (sender, e) => texts.Add("second " + e.Text);
            var multi = new MultiCallBack(first, second);

            multi.BeginProcess();
            multi.SendPercentCallBack(30);
            multi.SendTextCallBack("step");

            Assert.Equal(30, first.CurrentPercent);
            Assert.Equal(30, second.CurrentPercent);
            Assert.Equal(new[] { "first step", "second step" }, texts);
            Assert.False(multi.IsAborted);
            // Any one callback asking to cancel makes the MultiCallBack aborted, and it needs at
            // least one callback.
            second.ProcessCancel = () => true;
            Assert.True(multi.IsAborted);
            Assert.Throws<ArgumentException>(() => new MultiCallBack());
        }
    }
}
