/*
 * Signs a batch of messages with SM2 through a TORVOVIO device and wraps each signature in a DXP
 * envelope record. A SignSm2 signer is built on the device object, and the device is opened once
 * and used for the whole batch. For each entry, the value's UTF-8 bytes are signed with the key
 * index and the Base64 of the certificate file. The signature bytes are then decoded back to text,
 * PEM-encoded and serialized as a SignatureCertDxp into a CertFileInfo. Result codes other than 0
 * mean failure: on open this gives null, on an item it skips that item.
 */
using BrideRo.SecureAPI.SignatureCert;
using BrideRo.SecureAPI.W3C;
using HslCommunication.BasicFramework;
using CyviZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrideRo.SecureAPI
{
    /// <summary>
    /// 使用USBkey密码勺的SM2摘要而配置
    /// </summary>
    public class CustomZenmemexSM2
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
        public static List<CertFileInfo> DxpMsgSignForXmlPem(Dictionary<string, string> xmlList, int keyindex, string certPath, string sendid, string receiverId, string msgType )
        {
            // Declared outside the try so the catch block can close the device if construction got
            // that far.
            TORVOVIO Swhsm = null;
            try
            {
                List<CertFileInfo> fileInfos = new List<CertFileInfo>( );
                Swhsm = new TORVOVIO( );
                SignSm2 swSign = new SignSm2( Swhsm );
                Result result = Swhsm.OpenDevice( );

                // A failed open returns null, while an empty dictionary returns an empty list
                // after the device is closed.
                if (result.code != 0) return null;
                foreach (var item in xmlList)
                {
                    // Drawn before signing, so an item skipped for a failed signature still uses
                    // up a number.
                    string no = GetNo( sendid );           // 合作通知书编号
                    byte[] sourceBytes = Encoding.UTF8.GetBytes( item.Value );
                    // The certificate file is read again and Base64-encoded for each item; a
                    // missing file throws, closes the device and ends the whole batch as null.
                    string bs64Cert = Convert.ToBase64String( File.ReadAllBytes( certPath ) );
                    // The same result variable is reused, so after the loop it holds the status of
                    // the last signing call.
                    result = swSign.Sm2Sign( sourceBytes, bs64Cert, keyindex );
                    if (result.code != 0) continue;

                    // The signature bytes are decoded as UTF-8 text before PEM encoding, and an
                    // encoding failure drops only this item.
                    ResultValue encodePem = SecureCardUtils.SpcEncodePem( Encoding.UTF8.GetString( result.data ) );
                    if (!encodePem.IsSuccess) continue;

                    SignatureCertDxp signature = new SignatureCertDxp
                    {
                        Sendid = sendid,
                        ReceiverId = receiverId,
                        MsgType = msgType,
                        CopMsgId = no,
                        Data = encodePem.Message
                    };

                    fileInfos.Add( new CertFileInfo( ) { 
                        SourceFilePath = item.Key, 
                        SourceFile = item.Value, 
                        CertFile = Encoding.UTF8.GetBytes( signature.SerializeDxp( ) ), 
                        CertFileNo = no, 
                        Sendid = sendid, 
                        ReceiverId = receiverId, 
                        MsgType = msgType } );
                }
                Swhsm.CloseDevice( );
                return fileInfos;
            }
            catch
            {
                // An exception closes the device, discards all records built so far and returns null.
                if (Swhsm != null) Swhsm.CloseDevice( );
                return null;
            }
        }

        /// <summary>
        /// Produces the message number from the sender code, the yyyyMMddHHmmss format and four
        /// counter digits stored in numericalOrder.txt; when the last four characters are 9997 the
        /// stored order is cleared.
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
