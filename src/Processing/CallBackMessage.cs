/*
 * Holds one message of a given type with an optional state object and sub-type, all fixed at
 * construction and read back through getters. The class is marked serializable, so whatever is
 * passed as state or sub-type must also serialize for the whole message to serialize.
 */
using System;
using System.Diagnostics;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// Сообщение, отправляемое обратным вызовом
    /// </summary>
    [Serializable]
    public sealed class CallBackMessage
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string m_message;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly CallBackMessageTypes m_type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object m_state;
        private readonly object m_subType;

        /// <summary>
        /// State and sub-type default to null, and no value is checked, so a null message is kept
        /// as null.
        /// </summary>
        public CallBackMessage(CallBackMessageTypes type, string message, object state = null, object subType = null)
        {
            m_type = type;
            m_message = message;
            m_state = state;
            m_subType = subType;
        }

        /// <summary>
        /// Тип сообщения
        /// </summary>
        public CallBackMessageTypes Type
        {
            [DebuggerStepThrough]
            get
            {
                return m_type;
            }
        }
        
        public object SubType
        {
            get
            {
                return m_subType;
            }
        }

        /// <summary>
        /// Состояние
        /// </summary>
        public object State
        {
            [DebuggerStepThrough]
            get
            {
                return m_state;
            }
        }

        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message
        {
            [DebuggerStepThrough]
            get
            {
                return m_message;
            }
        }
    }
}
