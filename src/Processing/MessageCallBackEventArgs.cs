/*
 * Carries one CallBackMessage to message event handlers; the message is fixed at construction and
 * may be null.
 */
using System;
using System.Diagnostics;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// Аргументы события изменения процесса обратного вызова
    /// </summary>
    [Serializable]
    public class MessageCallBackEventArgs : EventArgs
    {
        private readonly CallBackMessage m_message;

        public MessageCallBackEventArgs(CallBackMessage message)
        {
            m_message = message;
        }

        public CallBackMessage Message
        {
            [DebuggerStepThrough]
            get
            {
                return m_message;
            }
        }
    }
}
