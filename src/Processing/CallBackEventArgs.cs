/*
 * Carries a percent value for a progress event. The value is stored as given, with no range check,
 * and a handler may overwrite it.
 */
using System;
using System.Diagnostics;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// Аргументы события изменения процесса обратного вызова
    /// </summary>
    [Serializable]
    public class CallBackEventArgs : EventArgs
    {
        private int m_percent;

        public CallBackEventArgs(int percent)
        {
            m_percent = percent;
        }

        public int Percent
        {
            [DebuggerStepThrough]
            get
            {
                return m_percent;
            }
            [DebuggerStepThrough]
            set
            {
                m_percent = value;
            }
        }
    }
}
