/*
 * Tracks the progress of one job and hands it to subscribers as percent, text and message events,
 * while letting another thread pause the job and cancel it. The worker calls BeginProcess, then
 * the Send methods, then EndProcess. Every event raiser first waits on a shared manual-reset
 * event, so after Suspend the worker blocks at its next report or IsAborted check until Resume.
 * While the job is suspended, a timer polls the cancel delegate and resumes the worker once it
 * reports a cancel, so the worker wakes and can see IsAborted become true. An optional dynamic
 * border lets reports go past 100 while CurrentPercent stays scaled to 0..100.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Quest.Shared.Processing
{
    public sealed class CallBack : ICallBack, ICanceling
    {
        /// <summary>
        /// The scale CurrentPercent reports on, and the border that BeginProcess restores.
        /// </summary>
        public const int DefaultRightBorder = 100;
        public const int DefaultRightBorderIncrementStep = 10;
        /// <summary>
        /// Milliseconds between the cancel checks that run while the job is suspended.
        /// </summary>
        private const int SuspendTimerPeriod = 100;
        /// <summary>
        /// Asked by IsAborted and by the suspend timer; while it is null the job is never reported
        /// as canceled.
        /// </summary>
        private ProcessCancelDelegate m_cancelMethod;
        /// <summary>
        /// Raw value measured against m_rightBorder and not yet scaled; it only grows between
        /// BeginProcess calls.
        /// </summary>
        private int m_currentPercent;

        /// <summary>
        /// Zero from the default constructor, which turns the dynamic border off; the other
        /// constructor requires at least 1.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int m_rightBorderIncrementStep;
        /// <summary>
        /// Signaled means running: it is created signaled, so CheckSuspend passes until Suspend
        /// resets it.
        /// </summary>
        private readonly ManualResetEvent m_suspendEvent;
        /// <summary>
        /// Grows by the increment step when a report reaches it and the dynamic border is on.
        /// </summary>
        private int m_rightBorder = DefaultRightBorder;
        /// <summary>
        /// Non-null only between Suspend and Resume.
        /// </summary>
        private Timer m_suspendTimer;

        /// <summary>
        /// Инициализирует обратный вызов
        /// </summary>
        /// <param name="callback">обратный вызов</param>
        public static void InitCallBack(ref ICallBack callback)
        {
            // An existing callback is kept and only restarted; a newly made CallBack has no
            // dynamic border.
            if (callback == null)
            {
                callback = new CallBack();
            }

            callback.BeginProcess();
        }

        /// <summary>
        /// Инициализирует обратный вызов
        /// </summary>
        /// <param name="callback">обратный вызов</param>
        /// <param name="beginProcess">если true, то начать процесс</param>
        public static void InitCallBack(ref ICallBack callback, bool beginProcess)
        {
            // With beginProcess false, a callback passed in by the caller is left untouched.
            if (callback == null)
            {
                callback = new CallBack();
            }

            if (beginProcess)
            {
                callback.BeginProcess();
            }
        }

        #region ICallBack Members

        /// <summary>
        /// Событие обновления текущего процента выполнения
        /// </summary>
        public event EventHandler<CallBackEventArgs> PercentChange;
        /// <summary>
        /// Событие обновления текстового статуса
        /// </summary>
        public event EventHandler<TextCallBackEventArgs> TextCallBack;
        /// <summary>
        /// Событие обновления текстового статуса
        /// </summary>
        public event EventHandler<MessageCallBackEventArgs> MessageCallBack;

        private void OnPercentChange()
        {
            CheckSuspend();

            // Copied to a local so that an unsubscribe on another thread between the check and the
            // call cannot leave a null handler.
            var handler = PercentChange;
            if (handler != null)
                handler(this, new CallBackEventArgs(CurrentPercent));
        }

        private void OnTextCallBack(string text)
        {
            CheckSuspend();

            var handler = TextCallBack;
            if (handler != null)
                handler(this, new TextCallBackEventArgs(text));
        }

        private void OnMessageCallBack(MessageCallBackEventArgs e)
        {
            CheckSuspend();

            var handler = MessageCallBack;
            if (handler != null)
                handler(this, e);
        }

        public int CurrentPercent
        {
            get
            {
                int percent = m_currentPercent;

                // Example: step 10 after two border raises gives a border of 120, and a raw 60
                // then reads as 60*100/120 = 50.
                if (HasDynamicRightBorder && RightBorder > DefaultRightBorder)
                {
                    percent = (m_currentPercent*DefaultRightBorder)/RightBorder;
                }

                return percent;
            }
        }

        public CallBack()
        {
            m_suspendEvent = new ManualResetEvent(true);
        }

        public CallBack(int rightBorderIncrementStep)
            : this()
        {
            if (rightBorderIncrementStep < 1)
            {
                throw new ArgumentOutOfRangeException("rightBorderIncrementStep");
            }
            m_rightBorderIncrementStep = rightBorderIncrementStep;
        }
        /// <summary>
        /// Метод, отменяющий процесс
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProcessCancelDelegate ProcessCancel
        {
            [DebuggerStepThrough]
            get
            {
                return m_cancelMethod;
            }
            [DebuggerStepThrough]
            set
            {
                m_cancelMethod = value;
            }
        }

        public bool IsAborted
        {
            get
            {
                // Waits while suspended, so a paused worker that polls for cancel blocks here
                // instead of going on.
                CheckSuspend();
                return GetIsAborted();
            }
        }

        public bool HasDynamicRightBorder
        {
            [DebuggerStepThrough]
            get
            {
                return m_rightBorderIncrementStep >= 1;
            }
        }

        public int RightBorderIncrementStep
        {
            [DebuggerStepThrough]
            get
            {
                return m_rightBorderIncrementStep;
            }
        }

        public int RightBorder
        {
            [DebuggerStepThrough]
            get
            {
                return m_rightBorder;
            }
        }

        public void BeginProcess()
        {
            // Both the raw value and the border are reset, so a reused callback starts from 0 out
            // of 100 and raises one change event.
            m_currentPercent = 0;
            m_rightBorder = DefaultRightBorder;
            OnPercentChange();
        }

        public void EndProcess()
        {
            // The raw value is raised to the border itself, so the end reports 100 even after a
            // dynamic border has grown past 100.
            if (m_currentPercent < m_rightBorder)
            {
                m_currentPercent = m_rightBorder;
                OnPercentChange();
            }
        }

        /// <summary>
        /// Отсылает процент выполнения
        /// </summary>
        /// <param name="percent"></param>
        public void SendPercentCallBack(int percent)
        {
            // The border moves by only one step per call, even when percent is far past it.
            // Example: step 10, border 100, report 100: the border becomes 110, raw becomes 100,
            // and CurrentPercent reads 100*100/110 = 90.
            if (percent >= RightBorder && HasDynamicRightBorder)
            {
                m_rightBorder += RightBorderIncrementStep;
            }

            // Smaller or equal reports are dropped with no event, so progress never moves back
            // until BeginProcess.
            if (m_currentPercent < percent)
            {
                m_currentPercent = percent;
                OnPercentChange();
            }
        }

        /// <summary>
        /// Lets this callback subscribe to another callback's PercentChange, passing that
        /// callback's scaled percent on as a raw report.
        /// </summary>
        public void OnCallBack(object sender, CallBackEventArgs e)
        {
            SendPercentCallBack(e.Percent);
        }

        public void OnMessageCallBack(object sender, MessageCallBackEventArgs e)
        {
            OnMessageCallBack(e);
        }

        public void SendMessageCallBack(CallBackMessageTypes type, string message, object state = null, object subType = null)
        {
            OnMessageCallBack(new MessageCallBackEventArgs(new CallBackMessage(type, message, state, subType)));
        }

        public void OnTextCallBack(object sender, TextCallBackEventArgs e)
        {
            OnTextCallBack(e.Text);
        }

        /// <summary>
        /// Отсылает текстовое сообщение о текущем состоянии процесса
        /// </summary>
        /// <param name="text">сообщение</param>
        public void SendTextCallBack(string text)
        {
            OnTextCallBack(text);
        }

        #endregion   
        
        #region ICanceling Members

        /// <summary>
        /// Останавливает на время процесс
        /// </summary>
        public void Suspend()
        {
            // Reset comes first, so any event or IsAborted call from the worker blocks from this
            // point on.
            m_suspendEvent.Reset();
            // The timer polls for cancel at once and then every 100 ms. A second Suspend keeps the
            // running timer, so Resume stops the only one.
            if (m_suspendTimer == null)
            {
                m_suspendTimer = new Timer(Timer_Tick, null, 0, SuspendTimerPeriod); 
            }
        }

        /// <summary>
        /// Возобновляет прерванный работу процесса
        /// </summary>
        public void Resume()
        {
            if (m_suspendTimer != null)
            {
                // The lock is static and shared by all instances; with the second null check, it
                // keeps a Resume from the timer thread and one from a caller from both disposing
                // the same timer.
                lock (ms_syncObj)
                {
                    if (m_suspendTimer != null)
                    {
                        m_suspendTimer.Dispose();
                        m_suspendTimer = null;
                    }
                }
            }
            // Runs even when no timer exists, so Resume without Suspend only leaves the event
            // signaled.
            m_suspendEvent.Set();
        }

        public void CheckSuspend()
        {
            // Returns at once while the event is signaled; otherwise it blocks with no timeout.
            m_suspendEvent.WaitOne();
        }

        #endregion

        private bool GetIsAborted()
        {
            return m_cancelMethod != null && m_cancelMethod();
        }

        private void Timer_Tick(object state)
        {
            // Calls the delegate directly rather than IsAborted, because IsAborted would wait on
            // the reset event from inside the timer thread.
            if (GetIsAborted())
            {
                Resume();
            }
        }

        private static readonly object ms_syncObj = new object();
    }
}
