/*
 * Contract for turning raw message bytes into a Message and back, using the given text encoding.
 * Decode takes the bytes and returns a Message. Because its Message and its receive, transfer and
 * send configurations are ref parameters, an implementation may also replace the caller's objects.
 * Encode takes a Message and the same three configurations by ref and returns bytes.
 * GetMessageHead gives the head text of a message, and Version is a string that each
 * implementation exposes.
 */
using System.Text;
using Transfer.DataObjects;

namespace Transfer.Worker
{
    /// <summary>
    /// 报文编码器接口
    /// </summary>
    public interface IEncoder
    {
        string Version { get; }

        /// <summary>
        /// 解码报文
        /// </summary>
        /// <param name="messageValues">原始报文</param>
        /// <param name="encoding">编码方式</param>
        /// <param name="message">消息体</param>
        /// <param name="receiveConfig">接收配置</param>
        /// <param name="transferMap">转换配置</param>
        /// <param name="sendConfig">发送配置</param>
        /// <returns>解码后的报文</returns>
        Message Decode(byte[] messageValues, Encoding encoding, ref Message message, ref ReceiveConfig receiveConfig, ref TransferMap transferMap, ref SendConfig sendConfig);

        /// <summary>
        /// 编码报文
        /// </summary>
        /// <param name="message">待编码的消息体</param>
        /// <param name="encoding">编码方式</param>
        /// <param name="receiveConfig">接收配置</param>
        /// <param name="transferMap">转换配置</param>
        /// <param name="sendConfig">发送配置</param>
        /// <returns>编码后的报文</returns>
        byte[] Encode(Message message, Encoding encoding, ref ReceiveConfig receiveConfig, ref TransferMap transferMap, ref SendConfig sendConfig);

        /// <summary>
        /// 获取报文头
        /// </summary>
        /// <param name="message">消息体</param>
        /// <param name="encoding">编码方式</param>
        /// <returns>报文头</returns>
        string GetMessageHead(Message message, Encoding encoding);
    }
}
