/*
 * Signs a batch of messages through an SDF device session and wraps each signature in a DXP
 * envelope record. The method first opens a device, then a session on it. It passes that session
 * handle to SignatureZenmemexJce.DoSign for every entry, together with the key index and the
 * certificate path. Each non-empty signature is PEM-encoded by SecureCardUtils and serialized as a
 * SignatureCertDxp into a CertFileInfo, with the entry key kept as the path and the value as the
 * source text. The session is closed before the device on both the normal and the exception path,
 * and the handles are shared by every loop pass.
 */
using BrideRo.SecureAPI.SignatureCert;
using BrideRo.SecureAPI.W3C;
using HslCommunication.BasicFramework;
using CyviZa;
using System;
using System.Collections.Generic;
using System.Text;

namespace BrideRo.SecureAPI
{
    /// <summary>
    /// 使用SDF库文件调用的软件
    /// </summary>
    public class CustomZenmemexJce
    {

        /// <summary>
        /// 支持PEM格式编码的报文签名操作，批量签名，并返回可用的值
        /// </summary>
        /// <param name="xmlList">源文件列表，需要指定完整的路径</param>
        /// <param name="keyindex">密钥的编号，从1开始，也可以通过 <see langword="SecureSDFUtils.SpcGetKeyInfo"/> 方法进行获取</param>
        /// <param name="certPath">证书文件的图片路径</param>
        /// <param name="sendid">发送人信息代码</param>
        /// <param name="receiverId">接收人信息代码</param>
        /// <param name="msgType">报文类型</param>
        /// <returns>返回签名后的结果内容信息列表，正常签名的时候返回值为<returns/>对象列表，否则返回<c>null</c></returns>
        public static unsafe List<CertFileInfo> DxpMsgSignForXmlPem(Dictionary<string, string> xmlList, int keyindex, string certPath, string sendid, string receiverId, string msgType )
        {
            List<CertFileInfo> fileInfos = new List<CertFileInfo>( );
            // Both handles start as null so the catch block can tell which of them was actually
            // opened before closing it.
            void* hDevice = null; void* hSession = null;
            try
            {
                // The device handle is written through its address, so the open must succeed
                // before the session call uses hDevice.
                if (!SecureSDFUtils.SpcOpenDevice( &hDevice ).IsSuccess) return null;
                // If the session fails to open, the device just opened is closed and null returned.
                if (!SecureSDFUtils.SpcOpenSession( hDevice, &hSession ).IsSuccess) { SecureSDFUtils.SpcCloseDevice( hDevice ); return null; }

                foreach (var item in xmlList)
                {
                    // A number is used up for every entry, including ones whose signing later
                    // fails.
                    string no = GetNo( sendid );
                    // The value is passed as the text to sign, and an empty result means the entry
                    // is skipped.
                    string data = SignatureZenmemexJce.DoSign( hSession, item.Value, keyindex, certPath );
                    if (string.IsNullOrEmpty( data )) continue;

                    // PEM encoding uses the card utilities even though signing went through the
                    // SDF session.
                    ResultValue encodePem = SecureCardUtils.SpcEncodePem( data );
                    if (!encodePem.IsSuccess) continue;

                    SignatureCertDxp signature = new SignatureCertDxp
                    {
                        Sendid = sendid,
                        ReceiverId = receiverId,
                        MsgType = msgType,
                        CopMsgId = no,
                        Data = encodePem.Message
                    };

                    fileInfos.Add( new CertFileInfo( )
                    {
                        SourceFilePath = item.Key,
                        SourceFile = item.Value,
                        CertFile = Encoding.UTF8.GetBytes( signature.SerializeDxp( ) ),
                        CertFileNo = no,
                        Sendid = sendid,
                        ReceiverId = receiverId,
                        MsgType = msgType
                    } );
                }

                // The session is closed before its device, matching the reverse of the order in
                // which they were opened.
                SecureSDFUtils.SpcCloseSession( hSession );
                SecureSDFUtils.SpcCloseDevice( hDevice );

                return fileInfos;
            }
            catch
            {
                // Any exception closes the session and device, returns null and drops the records
                // already built for earlier items.
                if (hSession != null) SecureSDFUtils.SpcCloseSession( hSession );
                if (hDevice != null) SecureSDFUtils.SpcCloseDevice( hDevice );
                return null;
            }
        }

        /// <summary>
        /// Generates a number from the sender code, a yyyyMMddHHmmss time format and four counter
        /// digits, kept in numericalOrder.txt under the application base directory; a trailing 9997
        /// clears the stored order after that number is returned.
        /// </summary>
        private static string GetNo( string firstString )
        {
            // 随机序列号相关的内容
            SoftNumericalOrder numerical = new SoftNumericalOrder( firstString, "yyyyMMddHHmmss", 4, AppDomain.CurrentDomain.BaseDirectory + "numericalOrder.txt" );
            string no = numerical.GetNumericalOrder( );
            string extend = no.Substring( no.Length - 4, 4 );
            if (extend.Equals( "9997" ))
            {
                numerical.ClearNumericalOrder( );
            }
            return no;
        }
    }
}
