namespace BrideRo.SecureAPI.SignatureCert
{
    /// <summary>
    /// 任意格式文件实体
    /// </summary>
    public class CertFileInfo
    {
        /// <summary>
        /// 文件全路径
        /// </summary>
        public string SourceFilePath { get; set; }
        /// <summary>
        /// 原文件名
        /// </summary>
        public string SourceFile { get; set; }
        /// <summary>
        /// 文件Base64字节数组
        /// </summary>
        public byte[] CertFile { get; set; }

        /// <summary>
        /// 证书编号
        /// </summary>
        public string CertFileNo { get; set; }

        /// <summary>
        /// 发送方
        /// </summary>
        public string Sendid { get; set; }

        /// <summary>
        /// 接收方
        /// </summary>
        public string ReceiverId { get; set; }

        /// <summary>
        /// 报文类型
        /// </summary>
        public string MsgType { get; set; }
    }
}
