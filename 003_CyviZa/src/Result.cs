namespace CyviZa
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int code = -1;
        /// <summary>
        /// 返回消息
        /// </summary>
        public string msg = "";
        /// <summary>
        /// 返回数据
        /// </summary>
        public byte[] data = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="code">状态码</param>
        /// <param name="msg">返回消息</param>
        /// <param name="data">返回数据</param>
        public Result(int code, string msg, byte[] data)
        {
            // Code 0 means success; every caller in this library checks code != 0 and returns the
            // Result unchanged, so msg carries either output text or the failure message.
            this.code = code; this.msg = msg; this.data = data;
        }
    }
}
