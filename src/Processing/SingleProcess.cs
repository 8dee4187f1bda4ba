using System;
using System.Diagnostics;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// A weighted sub-job of MultiProcess. Every percent change of its callback, reported through
    /// it or straight to the callback, is passed on with its Id through InternalCallBack.
    /// </summary>
    internal sealed class SingleProcess : ClassWithCallBack
    {
        private readonly int m_id;
        private readonly int m_factor;

        public event EventHandler<MultiProcess.InternalPercentCallBackEventArgs> InternalCallBack;

        public SingleProcess(int id, int factor) : base(new CallBack())
        {
            m_id = id;
            m_factor = factor;
            CallBack.PercentChange += CallBack_PercentChange;
        }

        public int Id
        {
            [DebuggerStepThrough]
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Weight or cumulative percent limit, as the MultiProcess type reads it.
        /// </summary>
        public int Factor
        {
            [DebuggerStepThrough]
            get
            {
                return m_factor;
            }
        }

        private void CallBack_PercentChange(object sender, CallBackEventArgs e)
        {
            var handler = InternalCallBack;
            if (handler != null)
                handler(this, new MultiProcess.InternalPercentCallBackEventArgs(m_id, e.Percent));
        }
    }
}
