/*
 * Sends each progress call to several callbacks at once. The first callback is also the base class
 * target, so event subscriptions, CurrentPercent, the border values, the cancel delegate and the
 * suspend calls reach only that one.
 */
using System;

namespace Quest.Shared.Processing
{
    public sealed class MultiCallBack : ClassWithCallBack
    {
        private readonly ICallBack[] m_callbacks;

        /// <summary>
        /// The base constructor runs before the body, hence the guarded index. An empty array
        /// passes null, the base builds a CallBack that is never used, and then the length check
        /// throws.
        /// </summary>
        public MultiCallBack(params ICallBack[] callbacks) : base(callbacks.Length > 0 ? callbacks[0] : null)
        {            
            if (callbacks.Length == 0)
            {
                throw new ArgumentException("Can't be empty", "callbacks");
            }
            m_callbacks = callbacks;
        }
        
        public override void BeginProcess()
        {
            foreach (ICallBack callback in m_callbacks)
            {
                callback.BeginProcess();
            }
        }

        public override void EndProcess()
        {
            foreach (ICallBack callback in m_callbacks)
            {
                callback.EndProcess();
            }
        }

        public override void OnCallBack(object sender, CallBackEventArgs e)
        {
            foreach (ICallBack callback in m_callbacks)
            {
                callback.OnCallBack(sender, e);
            }
        }

        public override void SendPercentCallBack(int percent)
        {
            foreach (ICallBack callback in m_callbacks)
            {
                callback.SendPercentCallBack(percent);
            }
        }

        public override void SendTextCallBack(string text)
        {
            foreach (ICallBack callback in m_callbacks)
            {
                callback.SendTextCallBack(text);
            }
        }

        /// <summary>
        /// True if any callback is aborted. The |= has no early exit, so every callback's IsAborted
        /// is read, and each of those reads may wait on that callback's own suspend state.
        /// </summary>
        public override bool IsAborted
        {
            get
            {
                bool result = false;
                foreach (ICallBack callback in m_callbacks)
                {
                    result |= callback.IsAborted;
                }
                return result;
            }
        }

    }
}
