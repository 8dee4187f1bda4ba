/*
 * Base for job classes that report progress. It holds one ICallBack and passes every progress,
 * text, message, cancel and suspend member through to it, creating a plain CallBack when none is
 * given. Event add and remove go straight to the held callback, so handlers are attached there and
 * receive whatever sender that callback raises with. The begin, end and send members, OnCallBack
 * and IsAborted are virtual so derived classes can fan them out or add steps. The text and message
 * On... handlers and the three suspend members are not virtual and always reach the held callback
 * alone.
 */
using System;
using System.Diagnostics;

namespace Quest.Shared.Processing
{
    public abstract class ClassWithCallBack : IClassWithCallBack, ICallBack, ICanceling
    {
        private readonly ICallBack m_callBack;

        #region ICallBack Members

        public event EventHandler<CallBackEventArgs> PercentChange
        {
            add
            {
                m_callBack.PercentChange += value;

            }
            remove
            {
                m_callBack.PercentChange -= value;
            }
        }

        public event EventHandler<TextCallBackEventArgs> TextCallBack
        {
            add
            {
                m_callBack.TextCallBack += value;
            }
            remove
            {
                m_callBack.TextCallBack -= value;
            }
        }

        public event EventHandler<MessageCallBackEventArgs> MessageCallBack
        {
            add
            {
                m_callBack.MessageCallBack += value;
            }
            remove
            {
                m_callBack.MessageCallBack -= value;
            }

        }

        /// <summary>
        /// A null callBack gets a new CallBack with no dynamic border. Otherwise the caller's
        /// instance is shared, not copied, so its state and subscribers are seen by both.
        /// </summary>
        protected ClassWithCallBack(ICallBack callBack)
        {
            m_callBack = callBack ?? new CallBack();
        }

        /// <summary>
        /// Returns the held instance, which is the one that events and reports actually go through.
        /// </summary>
        public ICallBack CallBack 
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack;
            }
        }

        /// <summary>
        /// Reads and writes the cancel delegate on the held callback itself.
        /// </summary>
        public ProcessCancelDelegate ProcessCancel
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack.ProcessCancel;
            }
            [DebuggerStepThrough]
            set
            {
                m_callBack.ProcessCancel = value;
            }
        }

        public virtual bool IsAborted
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack.IsAborted;
            }
        }

        public int CurrentPercent
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack.CurrentPercent;
            }
        }

        public int RightBorder
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack.RightBorder;
            }
        }

        public int RightBorderIncrementStep
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack.RightBorderIncrementStep;
            }
        }

        public bool HasDynamicRightBorder
        {
            [DebuggerStepThrough]
            get
            {
                return m_callBack.HasDynamicRightBorder;
            }
        }

        public virtual void BeginProcess()
        {
            m_callBack.BeginProcess();
        }

        public virtual void EndProcess()
        {
            m_callBack.EndProcess();
        }

        public virtual void OnCallBack(object sender, CallBackEventArgs e)
        {
            m_callBack.OnCallBack(sender, e);
        }

        [DebuggerStepThrough]
        public virtual void SendPercentCallBack(int percent)
        {
            m_callBack.SendPercentCallBack(percent);
        }

        /// <summary>
        /// Goes to the held callback's SendTextCallBack directly, not through this class's virtual
        /// SendTextCallBack, and the sender is dropped.
        /// </summary>
        public void OnTextCallBack(object sender, TextCallBackEventArgs e)
        {
            m_callBack.SendTextCallBack(e.Text);
        }

        public virtual void SendTextCallBack(string text)
        {
            m_callBack.SendTextCallBack(text);
        }

        public void OnMessageCallBack(object sender, MessageCallBackEventArgs e)
        {
            m_callBack.OnMessageCallBack(sender, e);
        }

        public virtual void SendMessageCallBack(CallBackMessageTypes type, string message, object state = null, object subType = null)
        {
            m_callBack.SendMessageCallBack(type, message, state, subType);
        }

        #endregion

        #region ICanceling Members

        public void Resume()
        {
            m_callBack.Resume();
        }

        public void Suspend()
        {
            m_callBack.Suspend();
        }

        public void CheckSuspend()
        {
            m_callBack.CheckSuspend();
        }

        #endregion
    }
}
