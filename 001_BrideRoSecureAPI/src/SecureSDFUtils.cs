/*
 * Wraps SDFSecureAPI device calls in ResultValue objects, passing raw unmanaged handles through
 * unchanged. A caller opens the device with SpcOpenDevice, which writes a device handle through
 * the pointer it is given. The caller passes that handle to SpcOpenSession to get a session
 * handle, then passes the session handle to SpcSha1Digest and SpcSignData. The class holds no
 * fields, so the caller owns both handles and hands them back to SpcCloseSession and
 * SpcCloseDevice. String inputs are encoded as UTF-8 before they reach the device, and device
 * failures are not logged, only caught exceptions.
 */
using DotNet.Base;
using System;
using System.Text;

namespace BrideRo.SecureAPI
{
    /// <summary>
    /// Marked unsafe because its methods take void pointers, so code that calls them needs an
    /// unsafe context.
    /// </summary>
    public unsafe class SecureSDFUtils
    {
        /// <summary>
        /// phDeviceHandle points to caller-owned storage that OpenDevice fills. The caller keeps
        /// that value for SpcOpenSession and SpcCloseDevice.
        /// </summary>
        public unsafe static ResultValue SpcOpenDevice(void** phDeviceHandle)
        {
            ResultValue result = new ResultValue();
            try
            {
                int signed = SDFSecureAPI.OpenDevice(phDeviceHandle);
                if (signed != 0)
                {
                    // The device API returns a signed int; its bits are kept in Code, so a negative
                    // status reaches the caller too. Every wrapper in this class does the same.
                    return new ResultValue { IsSuccess = false, Code = unchecked((uint)signed), Message = "打开密码机失败！" };
                }
                result.IsSuccess = true;
                result.Message = "初始化加密机成功";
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
        /// Takes the handle value itself, not its address, unlike SpcOpenDevice.
        /// </summary>
        public unsafe static ResultValue SpcCloseDevice(void* phDeviceHandle)
        {
            ResultValue result = new ResultValue() ;
            try
            {
                int signed = SDFSecureAPI.CloseDevice(phDeviceHandle);
                if (signed != 0)
                {
                    // For example, a device status of -1 reaches the caller as Code 4294967295.
                    return new ResultValue { IsSuccess = false, Code = unchecked((uint)signed), Message = "关闭密码机失败！" };
                }
                result.IsSuccess = true;
                result.Message = "关闭加密机成功";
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
        /// Needs the device handle from SpcOpenDevice. The new session handle is written through
        /// phSessionHandle, for later use by SpcSha1Digest, SpcSignData and SpcCloseSession.
        /// </summary>
        public unsafe static ResultValue SpcOpenSession(void* phDeviceHandle,void** phSessionHandle)
        {
            ResultValue result = new ResultValue();
            try
            {
                int signed = SDFSecureAPI.OpenSession(phDeviceHandle, phSessionHandle);
                if (signed != 0)
                {
                    return new ResultValue { IsSuccess = false, Code = unchecked((uint)signed), Message = "与密码机建立会话失败！" };
                }
                result.IsSuccess = true;
                result.Message = "与密码机建立会话成功！";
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
        public unsafe static ResultValue SpcCloseSession(void* phSessionHandle)
        {
            ResultValue result = new ResultValue();
            try
            {
                // Takes the session handle value that SpcOpenSession wrote, not its address.
                int signed = SDFSecureAPI.CloseSession(phSessionHandle);
                if (signed != 0)
                {
                    return new ResultValue { IsSuccess = false, Code = unchecked((uint)signed), Message = "关闭会话失败！" };
                }
                result.IsSuccess = true;
                result.Message = "关闭会话成功！";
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
        public static ResultValue SpcGetCertNo(System.Security.Cryptography.X509Certificates.X509Certificate x509)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string chSerialNumber = null;
                // Takes a managed X509Certificate rather than a handle. This API returns an
                // unsigned status, so Code takes it without a cast.
                signed = SDFSecureAPI.SpcGetCertNo(x509, out chSerialNumber);
                if (signed != 0)
                {
                    return new ResultValue {  IsSuccess = false, Code = signed, Message = "获取证书号失败！" };
                }
                result.IsSuccess = true;
                result.Message = chSerialNumber;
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
        public static ResultValue SpcGetSignCert(System.Security.Cryptography.X509Certificates.X509Certificate x509)
        {
            ResultValue result = new ResultValue();
            try
            {
                uint signed = 0;
                string chCertNo = null;
                // The output string is placed in Message, and no bytes are returned through Value.
                signed = SDFSecureAPI.SpcGetSignCert(x509,out chCertNo);
                if (signed != 0)
                {
                    return new ResultValue { IsSuccess = false, Code = signed, Message = "获取证书内容失败！" };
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
        /// 获取文件的SHA值
        /// 返回的错误代码，表示卡没有初始化SWK，或者发送指令异常
        /// </summary>
        /// <param name="phSessionHandle"></param>
        /// <param name="inData"></param>
        /// <returns></returns>
        public unsafe static ResultValue SpcSha1Digest(void* phSessionHandle,string inData)
        {
            ResultValue result = new ResultValue();
            try
            {
                int signed = 0; string buf = null;
                // inData is encoded inside the try, so a null string throws there and ends as the
                // internal-error result. The digest text returns in Message.
                signed = SDFSecureAPI.SpcSHA1Digest(phSessionHandle,Encoding.UTF8.GetBytes(inData), out buf);
                if (signed != 0)
                {
                    return new ResultValue { IsSuccess = false, Code = unchecked((uint)signed), Message = "获取文件的SHA值失败！" };
                }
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
        /// 文件加签
        /// 1.返回的错误代码，表示卡没有初始化SWK，或者发送指令异常
        /// 2.每次签名需要重新登录(用户认证)
        /// </summary>
        /// <param name="phSessionHandle"></param>
        /// <param name="keyIndex"></param>
        /// <param name="inData"></param>
        /// <returns></returns>
        public unsafe static ResultValue SpcSignData(void* phSessionHandle,int keyIndex, string inData)
        {
            // Encoding happens before the try, so a null inData throws ArgumentNullException to
            // the caller instead of producing a failed ResultValue.
            byte[] bytesData = Encoding.UTF8.GetBytes(inData);
            ResultValue result = new ResultValue();
            try
            {
                int signed = 0; string buf = null;
                // The byte length is passed separately from the array; for "abc" it is 3. keyIndex
                // is handed to the device unchanged, and the signature comes back as text in
                // Message.
                signed = SDFSecureAPI.SpcSignData(phSessionHandle, keyIndex, bytesData, bytesData.Length, out buf);

                if (signed != 0)
                {
                    return new ResultValue { IsSuccess = false, Code = unchecked((uint)signed), Message = "加签失败！" };
                }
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


    }
}
