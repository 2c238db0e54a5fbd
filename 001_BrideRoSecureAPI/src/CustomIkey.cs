/*
 * Signs a batch of messages in the SecureCardUtils environment and wraps each signature in a DXP
 * envelope record. Each dictionary entry maps a path (the key) to the message text (the value).
 * For each entry the code draws a sequence number, signs the text with the certificate password
 * and PEM-encodes the signature. It then serializes a SignatureCertDxp carrying the sender,
 * receiver, type and number into the UTF-8 bytes of a CertFileInfo. The environment is initialised
 * before the loop and cleared after it.
 */
using BrideRo.SecureAPI.SignatureCert;
using BrideRo.SecureAPI.W3C;
using HslCommunication.BasicFramework;
using System;
using System.Collections.Generic;
using System.Text;

namespace BrideRo.SecureAPI
{
    /// <summary>
    /// 上海CA中心的密码服务系统
    /// </summary>
    public class CustomIkey
    {
        /// <summary>
        /// 支持PEM格式编码的报文签名操作，批量签名，并返回可用的值
        /// </summary>
        /// <param name="xmlList">源文件列表，需要指定完整的路径</param>
        /// <param name="password">签名的证书密码</param>
        /// <param name="sendId">发送人信息代码</param>
        /// <param name="receiverId">接收人信息代码</param>
        /// <param name="msgType">报文类型</param>
        /// <returns>返回签名后的结果内容信息列表，正常签名的时候返回值为<returns/>对象列表，否则返回<c>null</c></returns>
        public static List<CertFileInfo> DxpMsgSignForXmlPem( Dictionary<string, string> xmlList, string password, string sendId, string receiverId, string msgType )
        {
            List<CertFileInfo> fileInfos = new List<CertFileInfo>( );

            try
            {
                // A failed initialisation returns null before any entry is read, while an empty
                // dictionary gives an empty list.
                if (!SecureCardUtils.SpcInitEnvEx( ).IsSuccess) return null;

                foreach (var item in xmlList)
                {
                    // The number is drawn before signing, so an entry that is skipped later still
                    // uses up one number.
                    string no = GetNo( sendId );
                    string data = W3C.SignatureCert.DoSign( item.Value, password );      // 自动截取的结果

                    // Entries whose signature is empty or whose PEM encoding fails are skipped
                    // without error, so the list can be shorter than the input.
                    if (string.IsNullOrEmpty( data )) continue;

                    ResultValue encodePem = SecureCardUtils.SpcEncodePem( data );
                    if (!encodePem.IsSuccess) continue;
                    
                    SignatureCertDxp signature = new SignatureCertDxp
                    {
                        Sendid = sendId,
                        ReceiverId = receiverId,
                        MsgType = msgType,
                        CopMsgId = no,
                        Data = encodePem.Message,
                    };

                    fileInfos.Add( new CertFileInfo( )
                    {
                        SourceFile = item.Value,
                        SourceFilePath = item.Key,
                        CertFile = Encoding.UTF8.GetBytes( signature.SerializeDxp( ) ),
                        CertFileNo = no,
                        Sendid = sendId,
                        ReceiverId = receiverId,
                        MsgType = msgType
                    } );
                }
                
                SecureCardUtils.SpcClearEnv( );

                return fileInfos;
            }
            catch
            {
                // Any exception clears the environment, discards the records already built and
                // returns null, not a partial list.
                SecureCardUtils.SpcClearEnv( );
                return null;
            }
        }


        /// <summary>
        /// Builds the message number with SoftNumericalOrder, using the sender code as prefix, the
        /// yyyyMMddHHmmss format, four counter digits and numericalOrder.txt in the application
        /// base directory.
        /// </summary>
        private static string GetNo( string firstString )
        {
            // 随机序列号相关的内容
            SoftNumericalOrder numerical = new SoftNumericalOrder( firstString, "yyyyMMddHHmmss", 4, AppDomain.CurrentDomain.BaseDirectory + "numericalOrder.txt" );
            string no = numerical.GetNumericalOrder( );
            string extend = no.Substring( no.Length - 4, 4 );
            // When the last four characters are 9997, the stored order is cleared, but the number
            // just produced is still returned and used.
            if (extend.Equals( "9997" ))
            {
                numerical.ClearNumericalOrder( );
            }
            return no;
        }
    }
}
