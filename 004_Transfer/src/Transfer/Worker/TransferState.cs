/*
 * Error is -1, set apart from the Receive and Send states at 0 and 1.
 */
namespace Transfer.Worker
{
    /// <summary>
    /// 报文传输状态
    /// </summary>
    internal enum TransferState
    {
        Error = -1,
        Receive = 0,
        Send = 1
    }
}
