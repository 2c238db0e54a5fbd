namespace Transfer.Worker
{
    /// <summary>
    /// 日志等级
    /// </summary>
    internal enum Level
    {
        /// <summary>
        /// 高级
        /// </summary>
        High = 1,
        /// <summary>
        /// 普通
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 低级
        /// </summary>
        Low = -1
    }
}
