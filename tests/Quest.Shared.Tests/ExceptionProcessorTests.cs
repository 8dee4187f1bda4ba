/*
 * Checks that ExceptionProcessor.BeginProcess hands the job its callback and arguments unchanged,
 * wraps job exceptions, and rejects an empty name or a null job.
 */
using System;
using Quest.Shared.Processing;
using Xunit;

namespace Quest.Shared.Tests
{
    public class ExceptionProcessorTests
    {
        [Fact]
        public void BeginProcessRunsTheJobWithItsCallBackAndArguments()
        {
            var callback = new CallBack();
            ICallBack received = null;
            object[] receivedArgs = null;

            ExceptionProcessor.BeginProcess("copy", (cb, args) =>
            {
                received = cb;
                receivedArgs = args;
                cb.SendPercentCallBack(70);
            }, callback, "a", 2);

            Assert.Same(callback, received);
            // The params values arrive as one array, in order.
            Assert.Equal(new object[] { "a", 2 }, receivedArgs);
            Assert.Equal(70, callback.CurrentPercent);
        }

        [Fact]
        public void JobExceptionsComeOutWrappedAndUnwrapThroughEveryLayer()
        {
            var original = new InvalidOperationException("broken");
            // Nested runs wrap twice: the inner run wraps original, the outer wraps that wrapper,
            // and GetRealException unwraps down to original. A null callback is accepted, as both
            // runs here pass null.
            var saver = Assert.Throws<CallStackSaverException>(() =>
                ExceptionProcessor.BeginProcess("outer", (cb, args) =>
                    ExceptionProcessor.BeginProcess("inner", (innerCb, innerArgs) => { throw original; }, cb), null));

            Assert.IsType<CallStackSaverException>(saver.InnerException);
            Assert.Same(original, saver.GetRealException());

            // An empty name fails with ArgumentNullException, not ArgumentException.
            Assert.Throws<ArgumentNullException>(() => ExceptionProcessor.BeginProcess("", (cb, args) => { }, null));
            Assert.Throws<ArgumentNullException>(() => ExceptionProcessor.BeginProcess("job", null, null));
        }
    }
}
