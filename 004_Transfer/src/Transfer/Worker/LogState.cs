/*
 * Logging stages numbered 0 to 5 in declared order, from Started to Sent.
 */
namespace Transfer.Worker
{
    /// <summary>
    /// 日志种类
    /// </summary>
    internal enum LogState
    {
        Started = 0,
        Received = 1,
        Decoded = 2,
        Transfered = 3,
        Encoded = 4,
        Sent = 5
    }
}
