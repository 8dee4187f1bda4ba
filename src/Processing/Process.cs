/*
 * Holds a named unit of work: a delegate, the arguments to pass it and the callback it reports
 * through. Begin runs the delegate on the calling thread with that callback and those arguments,
 * and Initialize can swap the delegate and arguments at any time before that.
 */
using System;
using System.Diagnostics;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// process container
    /// </summary>
    public sealed class Process
    {
        private readonly string m_name;
        private ProcessCallBackWithArgsDelegate m_method;
        private object[] m_args;
        private readonly ICallBack m_callback;


        #region ctor
        internal Process(string name, ProcessCallBackWithArgsDelegate method, ICallBack callback, params object[] args)
        {
            // Empty names are rejected as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            m_name = name;
            Initialize(method, args);

            // The callback is not checked and may be null; Begin passes it on as is.
            m_callback = callback;
        }
        #endregion
        #region Properties

        /// <summary>
        /// имя процесса
        /// </summary>
        public string Name
        {
            [DebuggerStepThrough]
            get
            {
                return m_name;
            }
        }


        /// <summary>
        /// Обратная связь с процессом
        /// </summary>
        public ICallBack Callback
        {
            [DebuggerStepThrough]
            get
            {
                return m_callback;
            }
        }
        #endregion

        internal void Begin()
        {
            // Runs synchronously, so any exception from the delegate reaches the caller of Begin.
            m_method(Callback, m_args);
        }

        /// <summary>
        /// заполняет данные об отображаемом процессе
        /// </summary>
        /// <param name="method">делегат процесса</param>
        /// <param name="args">параметры процесса</param>
        public void Initialize(ProcessCallBackWithArgsDelegate method, params object[] args)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            m_method = method;
            // Calling Initialize with no extra arguments stores an empty array, while an explicit
            // null array is stored as null.
            m_args = args;
        }
    }
}
