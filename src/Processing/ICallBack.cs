/*
 * Declares what a long job reports through: rising percents, status texts and typed messages, each
 * raised as an event, plus its cancel check and the suspend controls of ICanceling.
 */
using System;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// Progress, text and message reporting of a long job, with its cancel check.
    /// </summary>
    public interface ICallBack : ICanceling
    {
        event EventHandler<CallBackEventArgs> PercentChange;
        event EventHandler<TextCallBackEventArgs> TextCallBack;
        event EventHandler<MessageCallBackEventArgs> MessageCallBack;

        /// <summary>
        /// In CallBack, IsAborted reads this delegate on each access, so a job sees a cancel
        /// requested after it started.
        /// </summary>
        ProcessCancelDelegate ProcessCancel { get; set; }
        bool IsAborted { get; }
        int CurrentPercent { get; }
        int RightBorder { get; }
        int RightBorderIncrementStep { get; }
        bool HasDynamicRightBorder { get; }

        void BeginProcess();
        void EndProcess();
        void OnCallBack(object sender, CallBackEventArgs e);
        void SendPercentCallBack(int percent);
        void OnTextCallBack(object sender, TextCallBackEventArgs e);
        void SendTextCallBack(string text);
        void OnMessageCallBack(object sender, MessageCallBackEventArgs e);
        void SendMessageCallBack(CallBackMessageTypes type, string message, object state = null, object subType = null);
    }
}
