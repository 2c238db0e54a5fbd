/*
 * Wraps the security-card calls in WSSPSecureAPI so that each one returns a ResultValue instead of
 * a raw status. The card wrappers treat a nonzero status as failure: they log it and report
 * IsSuccess false, and most also put that status in Code. On success they put text output in
 * Message and binary or flag output in Value. Exceptions caught inside a try are logged and become
 * a failed result with a fixed internal-error message. GetSM3Digest is the one method that
 * computes its result locally with BouncyCastle instead of calling the card, and the class holds
 * no fields.
 */
using DotNet.Base;
using System;
using System.Text;

namespace BrideRo.SecureAPI
{
    /// <summary>
    /// Result carrier shared by both wrapper classes. On success, Message holds any text output,
    /// such as a serial number, certificate number or encoded data, and Value holds any binary or
    /// flag output. On failure, IsSuccess is false, Message holds a fixed error text, and Code
    /// holds the device status when one was returned. A property that a method does not set keeps
    /// its default: Message and Value stay null and Code stays 0.
    /// </summary>
    public class ResultValue
    {
        /// <summary>
        /// 返回数据
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public uint Code { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

    }
    /// <summary>
    /// Static facade over WSSPSecureAPI. Callers should check IsSuccess before they read Message,
    /// because the failure paths put error text in that same field.
    /// </summary>
    public class SecureCardUtils
    {
        #region 基础类
        /// <summary>
        /// 获取卡号
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcGetCardId()
        {
            // The result is created before the try so that the catch block can fill in and return
            // the same instance.
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string chSerialNumber = null;
                // SpcGetCardID writes the serial into chSerialNumber and returns a status, which
                // this code treats as success only when it is 0. The string is copied into the
                // result only after that check passes.
                signed = WSSPSecureAPI.SpcGetCardID(out chSerialNumber);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取卡号失败！错误代码：" + signed);
                    // A failure returns a new object with the card status in Code and Value left
                    // null, so the caller can tell which card error occurred.
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取卡号失败！" };
                }
                result.IsSuccess = true;
                // The serial number is returned in Message, not Value, so callers read the text
                // field on success.
                result.Message = chSerialNumber;
                return result;
            }
            catch (Exception ex)
            {
                // An exception leaves Code at 0. For this method, a failed result with Code 0
                // therefore came from this catch, while a card failure carries its nonzero status.
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }

        }

        /// <summary>
        /// 校验用户密码
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcVerifyPin(string passwd)
        {
            String buf;
            WSSPSecureAPI.SpcGetEntName(out buf);

            // The PIN is passed to the card unchanged, and only this call's status decides the
            // result. This method has no try block, so an exception from either card call reaches
            // the caller instead of becoming an internal-error result.
            uint signed = WSSPSecureAPI.SpcVerifyPIN(passwd);
            if (signed != 0)
            {
                LogTextUtils.Write(@"校验用户密码失败！错误代码：" + signed);
                return new ResultValue { IsSuccess = false, Code = signed, Message = "校验用户密码失败！" };
            }
            // On success Message holds a fixed confirmation text, and Value and Code keep their
            // defaults.
            ResultValue result = new ResultValue { IsSuccess = true };
            result.Message = "密码校验成功";
            return result;
        }

        /// <summary>
        /// 获取设备算法标识
        /// </summary>
        public static ResultValue GetDevAsymAlgoFlag()
        {
            UInt64 uiDevSignFlag = 0;
            ResultValue result = new ResultValue();
            try
            {
                // The device writes its algorithm flag into uiDevSignFlag, and the flag is
                // examined only after the status check below passes.
                uint signflag = WSSPSecureAPI.SpcGetDevAsymAlgoFlag(out uiDevSignFlag);
                if (signflag != 0)
                {
                    LogTextUtils.Write(@"获取设备算法标识失败！错误代码：" + signflag);
                    return new ResultValue { IsSuccess = false, Code = signflag, Message = "获取设备算法标识失败！" };
                }
                result.IsSuccess = true;
                // SGD_SM2_1 is the device flag value this code maps to SM2. Any other successful flag
                // value, including 0, is reported as RSA.
                if (uiDevSignFlag == SGD.SGD_SM2_1)
                {
                    result.Message = "SM2";
                    // Value receives the SGD constant rather than the raw flag, so callers can
                    // compare it directly with SGD.SGD_SM2_1 or SGD.SGD_RSA, while Message carries
                    // the same choice as text.
                    result.Value = SGD.SGD_SM2_1;
                }
                else
                {
                    result.Message = "RSA";
                    result.Value = SGD.SGD_RSA;
                }

                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 获取证书号
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcGetCertNo()
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string chCertNo = null;
                // The card's certificate number comes back as text and is returned in Message.
                // Value stays null.
                signed = WSSPSecureAPI.SpcGetCertNo(out chCertNo);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取签名证书号失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取签名证书号失败！" };
                }
                result.IsSuccess = true;
                result.Message = chCertNo;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcGetSignCert()
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string chCertNo = null;
                byte[] chCert = null;
                // SpcGetSignCert yields two outputs: a string that goes to Message and the
                // certificate bytes that go to Value. A caller that needs the certificate must
                // cast Value to byte[].
                signed = WSSPSecureAPI.SpcGetSignCert(out chCertNo, out chCert);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取证书内容失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取证书内容失败！" };
                }
                result.IsSuccess = true;
                result.Message = chCertNo;
                result.Value = chCert;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 获取文件的SHA值
        /// 返回的错误代码，表示卡没有初始化SWK，或者发送指令异常
        /// </summary>
        /// <param name="szInfo"></param>
        /// <returns></returns>
        public static ResultValue SpcSha1Digest(string szInfo)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0; string buf = null; byte[] sign = null;
                // The card computes the digest. buf goes to Message and sign goes to Value as
                // byte[], the same text-plus-bytes layout that SpcGetSignCert uses.
                signed = WSSPSecureAPI.SpcSHA1Digest(szInfo, out buf, out sign);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取文件的SHA值失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取文件的SHA值失败！" };
                }
                result.IsSuccess = true;
                result.Message = buf;
                result.Value = sign;
                return result;

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 获取文件的SM3
        /// </summary>
        /// <param name="szInfo"></param>
        /// <returns></returns>
        public static ResultValue GetSM3Digest(string szInfo)
        {
            ResultValue result = new ResultValue();
            try
            {
                // szInfo is encoded as UTF-8 before hashing, so the digest depends on that
                // encoding. A null szInfo makes GetBytes throw, and the method ends in the catch
                // below.
                byte[] pucDataIn = Encoding.UTF8.GetBytes(szInfo);
                Org.BouncyCastle.Crypto.Digests.SM3Digest sm3 = new Org.BouncyCastle.Crypto.Digests.SM3Digest();

                // SM3 produces a 32-byte digest, so DoFinal fills this buffer exactly, starting at
                // offset 0.
                byte[] sm3OutData = new byte[32];
                // The whole input is fed in one BlockUpdate call. An empty string still yields a
                // full 32-byte digest.
                sm3.BlockUpdate(pucDataIn, 0, pucDataIn.Length);
                sm3.DoFinal(sm3OutData, 0);
                result.IsSuccess = true;
                // Base64 of 32 bytes is 44 characters: the bytes form 11 groups of three, the last
                // one short, and each group gives four characters, ending with one '=' of padding.
                // Value stays null for this method.
                result.Message = Convert.ToBase64String(sm3OutData);
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 文件加签
        /// 1.返回的错误代码，表示卡没有初始化SWK，或者发送指令异常
        /// 2.每次签名需要重新登录(用户认证)
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public static ResultValue SpcSignData(string inData)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0; string buf = null; byte[] sign = null;

                // The card signs inData. buf goes to Message and the signature bytes go to Value.
                signed = WSSPSecureAPI.SpcSignData(inData, out buf, out sign);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"文件加签失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "文件加签失败！" };
                }
                result.IsSuccess = true;
                result.Message = buf;
                result.Value = sign;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// Byte-array counterpart of SpcSignData. The data goes to the card as given, with no
        /// string-encoding step, and the result has the same layout: text in Message and signature
        /// bytes in Value. A failure is logged with the same text as SpcSignData, so the log line
        /// alone does not tell the two methods apart.
        /// </summary>
        public static ResultValue SpcSignBytesData(byte[] inData)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0; string buf = null; byte[] sign = null;

                signed = WSSPSecureAPI.SpcSignBytesData(inData, out buf, out sign);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"文件加签失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "文件加签失败！" };
                }
                result.IsSuccess = true;
                result.Message = buf;
                result.Value = sign;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// PEM编码
        /// </summary>
        /// <param name="inPemData"></param>
        /// <returns></returns>
        public static ResultValue SpcSignPemData(string inPemData)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0; string buf = null;
                //Pem
                signed = WSSPSecureAPI.SpcSignPemData(inPemData, out buf);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"PEM编码失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "PEM编码失败！" };
                }
                // Only text comes back from this call, so Value stays null on success.
                result.IsSuccess = true;
                result.Message = buf;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 获取企业编号
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcGetEntId()
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string result_buf = null;
                // SpcGetEntId, SpcGetEntName and SpcGetUName share one shape: the card returns one
                // string through an out parameter, it is copied to Message on success, and Value
                // is left null.
                signed = WSSPSecureAPI.SpcGetEntID(out result_buf);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取企业编号失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取企业编号失败！" };
                }
                result.IsSuccess = true;
                result.Message = result_buf;
                return result;

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 获取企业名称
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcGetEntName()
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string result_buf = null;
                signed = WSSPSecureAPI.SpcGetEntName(out result_buf);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取企业名称失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取企业名称失败！" };
                }
                result.IsSuccess = true;
                result.Message = result_buf;
                return result;

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }

        }

        /// <summary>
        /// 获取操作人姓名
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcGetUName()
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string result_buf = null;
                signed = WSSPSecureAPI.SpcGetUName(out result_buf);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"获取操作人姓名失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取操作人姓名失败！" };
                }
                result.IsSuccess = true;
                result.Message = result_buf;
                return result;

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }

        }

        /// <summary>
        /// PEM编码
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcEncodePem(string inData)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string result_buf = null;
                signed = WSSPSecureAPI.SpcEncodePEM(inData, out result_buf);
                if (signed != 0)
                {
                    // This log text is the same as the one in SpcSignPemData, so only the calling
                    // context shows which of the two methods failed.
                    LogTextUtils.Write(@"PEM编码失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "PEM编码失败！" };
                }
                result.IsSuccess = true;
                result.Message = result_buf;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }

        }

        /// <summary>
        /// 校验签名
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcVerifySignData(string certDataPEM, string inData, string signDataPEM)
        {
            ResultValue result = new ResultValue();
            try
            {
                // All three strings go to the card unchanged, and no output is read back.
                uint signed = WSSPSecureAPI.SpcVerifySignData(certDataPEM, inData, signDataPEM);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"校验签名失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "校验签名失败！" };
                }
                // Success carries no Message and no Value. IsSuccess alone reports that the card
                // returned status 0.
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// PEM解码
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcDecodePem(string inData)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string result_buf = null;
                byte[] outData = null;
                // This call returns both a string, which goes to Message, and a byte array, which
                // goes to Value.
                signed = WSSPSecureAPI.SpcDecodePEM(inData, out result_buf, out outData);
                if (signed != 0)
                {
                    LogTextUtils.Write(@"PEM解码失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "PEM解码失败！" };
                }
                result.IsSuccess = true;
                result.Message = result_buf;
                result.Value = outData;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }
        #endregion

        #region 非对称密钥通讯模式初始化
        /// <summary>
        /// 非对称密钥通讯模式初始化
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcInitEnvEx()
        {
            ResultValue result = new ResultValue();
            try
            {
                // The call takes no arguments, so its status alone decides the result.
                uint signed = WSSPSecureAPI.SpcInitEnvEx();
                if (signed != 0)
                {
                    LogTextUtils.Write(@"初始化卡失败！错误代码：" + signed);
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "初始化卡失败！" };
                }
                result.IsSuccess = true;
                result.Message = "初始化成功";
                return result;

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <returns></returns>
        public static ResultValue SpcClearEnv()
        {
            ResultValue result = new ResultValue();
            try
            {
                // Unlike the other wrappers, this one does not return early on failure. Both
                // branches fill the same result object, which is returned after the if.
                uint signed = WSSPSecureAPI.SpcClearEnv();
                if (signed != 0)
                {
                    result.IsSuccess = false;
                    result.Message = "关闭卡失败";
                    LogTextUtils.Write(@"关闭卡失败！错误代码：" + signed);
                }
                else
                {
                    result.IsSuccess = true;
                    result.Message = "关闭卡成功";
                }

                return result;

            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.Message = "Cus:发生了内部错误.";
                LogTextUtils.Write(ex.ToString());
                return result;
            }
        }
        #endregion

    }
}
