/*
 * Transport kinds; Mq is 0, so an unset value means Mq.
 */
namespace Transfer.Worker
{
    /// <summary>
    /// 报文传输方式
    /// </summary>
    internal enum Type
    {
        Mq = 0,
        File = 1,
    }
}
