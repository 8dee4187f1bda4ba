namespace Quest.Shared.Processing
{
    /// <summary>
    /// A class that reports through a callback it holds.
    /// </summary>
    public interface IClassWithCallBack
    {
        ICallBack CallBack { get; }
    }
}
