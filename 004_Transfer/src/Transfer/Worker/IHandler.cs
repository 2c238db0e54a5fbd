using System.Collections.Generic;
using Transfer.DataObjects;

namespace Transfer.Worker
{
    /// <summary>
    /// 报文处理器接口
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// 接收报文
        /// </summary>
        /// <param name="receiveConfig">接收配置</param>
        /// <param name="message">消息体</param>
        /// <returns>报文</returns>
        List<byte[]> Receive(ReceiveConfig receiveConfig, ref Message message);

        /// <summary>
        /// 发送报文
        /// </summary>
        /// <param name="sendConfig">发送配置</param>
        /// <param name="messageValues">报文体</param>
        /// <param name="message">消息体</param>
        void Send(SendConfig sendConfig, List<byte[]> messageValues, Message message);
    }
}
