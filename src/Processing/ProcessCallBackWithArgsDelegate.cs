namespace Quest.Shared.Processing
{
    /// <summary>
    /// A named job's body: it reports through the callback and takes its arguments.
    /// </summary>
    public delegate void ProcessCallBackWithArgsDelegate(ICallBack callback, object[] args);
}
