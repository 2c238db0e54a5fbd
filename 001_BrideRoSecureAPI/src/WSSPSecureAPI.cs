/*
 * Wraps a native smart-card security library (SPSecureAPI.dll, plus a separate Sign.dll for one
 * signing call) in static methods that return the native uint status, with 0 meaning success, and
 * pass results back through out parameters. Most read methods follow one pattern: allocate a
 * fixed-size buffer, pass its capacity by ref, let the native call replace that value with the
 * number of bytes written, then copy exactly that many bytes into a right-sized array. The copy is
 * then decoded as GB2312 text or re-encoded as PEM through SpcEncodePEM. Device sessions are
 * bracketed by InitKey, which takes a named mutex and initialises the environment, and CloseKey,
 * which clears it and releases the mutex.
 */
namespace BrideRo.SecureAPI
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;

    public class WSSPSecureAPI
    {
        /// <summary>
        /// Decodes the text that the card getters return (IDs, names, user info) and encodes the
        /// input text of SpcSignPemData.
        /// </summary>
        public static Encoding gb2312Encoding = Encoding.GetEncoding("gb2312");

        public static Encoding gbkEncoding = Encoding.GetEncoding("gbk");

        /// <summary>
        /// Used for PINs, for PEM text, and for any string that is hashed, signed or verified, so
        /// lengths passed to native code are UTF-8 byte counts rather than character counts.
        /// </summary>
        public static Encoding utf8Encoding = Encoding.UTF8;

        /// <summary>
        /// Named mutex created unowned, so every process that opens the same name shares it and
        /// holds the device one at a time; InitKey acquires it and CloseKey releases it.
        /// </summary>
        private static Mutex ikeyMutex = new Mutex(false, "EPORT_IKEY_MUTEX");

        /// <summary>
        /// InitKey passes this to SpcSetInitEnvPriority when it is non-empty and otherwise passes
        /// its built-in default string.
        /// </summary>
        private static string initEnvPriority = string.Empty;

        private static bool is64BitOperatingSystem = false;

        /// <summary>
        /// Extra output capacity for the sign and decrypt calls, and the whole capacity for
        /// encrypt; signing 100 bytes, for example, allocates 100 + 2048 = 2148 bytes.
        /// </summary>
        private const uint INIT_LEN = 2048;

        /// <summary>
        /// Milliseconds InitKey waits for the mutex, that is 30 seconds, before giving up.
        /// </summary>
        private static int timeout = 30000;

        public const string ErrCodeKey = "errCode";

        public const string ErrMessageKey = "errMsg";

        /// <summary>
        /// All output buffers below are passed as byte arrays with a ref uint length that goes in
        /// as the capacity and comes back as the number of bytes actually written.
        /// </summary>
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcChangePIN")]
        private static extern uint _SpcChangePIN([MarshalAs(UnmanagedType.LPArray)] byte[] szOldPIN, uint nOldPINLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szNewPIN, uint nNewPINLen);

        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcClearEnv")]
        private static extern uint _SpcClearEnv();
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcDecodePEM")]
        private static extern uint _SpcDecodePEM([MarshalAs(UnmanagedType.LPArray)] byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szOutData, ref uint nOutDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcEncodePEM")]
        private static extern uint _SpcEncodePEM([MarshalAs(UnmanagedType.LPArray)] byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szOutData, ref uint nOutDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetCardAttachInfo")]
        private static extern uint _SpcGetCardAttachInfo([MarshalAs(UnmanagedType.LPArray)] byte[] szAttachInfo, ref uint nAttachInfoLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetCardID")]
        private static extern uint _SpcGetCardID([MarshalAs(UnmanagedType.LPArray)] byte[] szCardID, ref uint nCardIDLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetCardUserInfo")]
        private static extern uint _SpcGetCardUserInfo([MarshalAs(UnmanagedType.LPArray)] byte[] szInfo, ref uint nInfoLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetCertNo")]
        private static extern uint _SpcGetCertNo([MarshalAs(UnmanagedType.LPArray)] byte[] szCertNo, ref uint nCertNoLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetEntID")]
        private static extern uint _SpcGetEntID([MarshalAs(UnmanagedType.LPArray)] byte[] szEntID, ref uint nEntIDLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetEntMode")]
        private static extern uint _SpcGetEntMode([MarshalAs(UnmanagedType.LPArray)] byte[] szEntMode, ref uint nEntModeLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetEntName")]
        private static extern uint _SpcGetEntName([MarshalAs(UnmanagedType.LPArray)] byte[] szEntName, ref uint nEntNameLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetEnvCert")]
        private static extern uint _SpcGetEnvCert([MarshalAs(UnmanagedType.LPArray)] byte[] szEnvCert, ref uint nEnvCertLen);
        /// <summary>
        /// The native message is marshalled from an ANSI BSTR into a managed string.
        /// </summary>
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetErrMsg", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.AnsiBStr)]
        private static extern string _SpcGetErrMsg(uint errCode);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetSignCert")]
        private static extern uint _SpcGetSignCert([MarshalAs(UnmanagedType.LPArray)] byte[] szCert, ref uint nCertLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetUName")]
        private static extern uint _SpcGetUName([MarshalAs(UnmanagedType.LPArray)] byte[] szUserName, ref uint nUserNameLen);
        /// <summary>
        /// The native side writes the validity start and end times as text into the two
        /// StringBuilders supplied by the caller.
        /// </summary>
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetValidTimeFromCert")]
        private static extern uint _SpcGetValidTimeFromCert([MarshalAs(UnmanagedType.LPArray)] byte[] szCert, uint nCertLen, StringBuilder szStartTime, StringBuilder szEndTime);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcInitEnvEx")]
        private static extern uint _SpcInitEnvEx();
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcRSADecrypt")]
        private static extern uint _SpcRSADecrypt([MarshalAs(UnmanagedType.LPArray)] byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szOutData, ref uint nOutDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcRSAEncrypt")]
        private static extern uint _SpcRSAEncrypt([MarshalAs(UnmanagedType.LPArray)] byte[] szCert, uint nCertLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szOutData, ref uint nOutDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcSetInitEnvPriority")]
        private static extern uint _SpcSetInitEnvPriority(string szInitEnvPriority);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcSHA1Digest")]
        private static extern uint _SpcSHA1Digest(byte[] szInfo, uint nInfoLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSha1, ref uint nSha1Len);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcSignData")]
        private static extern uint _SpcSignData([MarshalAs(UnmanagedType.LPArray)] byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSignData, ref uint nSignDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcSignDataNoHash")]
        private static extern uint _SpcSignDataNoHash([MarshalAs(UnmanagedType.LPArray)] byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSignData, ref uint nSignDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcVerifyPIN")]
        private static extern uint _SpcVerifyPIN([MarshalAs(UnmanagedType.LPArray)] byte[] szPIN, uint nPINLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcVerifySignData")]
        private static extern uint _SpcVerifySignData(byte[] szCert, uint nCertLen, byte[] szInData, uint nInDataLen, byte[] szSignData, uint nSignDataLen);
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcVerifySignDataNoHash")]
        private static extern uint _SpcVerifySignDataNoHash(byte[] szCert, uint nCertLen, byte[] szInData, uint nInDataLen, byte[] szSignData, uint nSignDataLen);

        /// <summary>
        /// 国密099改造，采用sm3算摘要算法
        /// </summary>
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcSM3Digest")]
        private static extern uint _SpcSM3Digest(byte[] szInfo, uint nInfoLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSm3, ref uint nSm3Len);

        /// <summary>
        /// 获取算法因子
        /// </summary>
        [DllImport("cus\\SPSecureAPI.dll", EntryPoint = "SpcGetDevAsymAlgoFlag")]
        private static extern uint _SpcGetDevAsymAlgoFlag(ref UInt64 algoFlag);

        /// <summary>
        /// 用于私钥sm2算法签名
        /// </summary>
        /// <param name="src">源数据</param>
        /// <param name="srcLen">源数据长度</param>
        /// <param name="sign">[out,修改]签名后的数据</param>
        /// <param name="signLen">[in,out,修改]在之前</param>
        [DllImport("cus\\Sign.dll", EntryPoint = "Sign", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint _Sign([MarshalAs(UnmanagedType.LPArray)] byte[] src, uint srcLen, [MarshalAs(UnmanagedType.LPArray)] byte[] sign, ref uint signLen, [MarshalAs(UnmanagedType.LPStr), In] string pwd);

        /// <summary>
        /// Serialises device use: it blocks for up to the timeout, and on timeout returns 1 without
        /// touching the device. After a successful wait the mutex stays owned even if
        /// initialisation fails, so each successful call must be paired with CloseKey on the same
        /// thread. A previous holder that exited without releasing makes WaitOne throw
        /// AbandonedMutexException, which escapes this method.
        /// </summary>
        public static uint InitKey()
        {
            if (!ikeyMutex.WaitOne(timeout, true))
            {
                return 1;
            }
            // The status from setting the priority is ignored; only the SpcInitEnvEx result
            // reaches the caller.
            if (initEnvPriority != string.Empty)
            {
                SpcSetInitEnvPriority(initEnvPriority);
            }
            else
            {
                SpcSetInitEnvPriority("BCAHGEFLM");
            }
            return SpcInitEnvEx();
        }

        public static uint SpcGetDevAsymAlgoFlag(out ulong algoFlag)
        {
            // Zeroed first because a ref argument must be initialised, so the caller sees 0 if the
            // native call returns without writing the flag.
            algoFlag = 0x0;
            return _SpcGetDevAsymAlgoFlag(ref algoFlag);
        }

        /// <summary>
        /// Clears the environment before releasing the mutex, so the next process cannot start
        /// initialising while this one is still tearing down.
        /// </summary>
        public static uint CloseKey()
        {
            uint ret = SpcClearEnv();
            // ReleaseMutex throws ApplicationException when the calling thread does not own the
            // mutex (for example, CloseKey without a successful InitKey, or on another thread);
            // the catch lets the SpcClearEnv status still be returned.
            try
            {
                ikeyMutex.ReleaseMutex();
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Both outputs start as DateTime.MinValue and stay so on a native failure. A null cert is
        /// sent with length 0. On success, the first 14 characters of each string are parsed as
        /// yyyyMMddHHmmss. A string shorter than 14 characters, or non-digit content, raises an
        /// exception from Substring or ParseExact rather than a status code.
        /// </summary>
        public static uint GetValidTimeFromCert(byte[] cert, out DateTime startTime, out DateTime endTime)
        {
            // A capacity of 14 is exactly the length of one yyyyMMddHHmmss timestamp.
            StringBuilder startstr = new StringBuilder(14);
            StringBuilder endstr = new StringBuilder(14);
            startTime = DateTime.MinValue;
            endTime = DateTime.MinValue;
            uint ret = _SpcGetValidTimeFromCert(cert, (cert == null) ? 0 : ((uint)cert.Length), startstr, endstr);
            if (ret != 0)
            {
                return ret;
            }
            startTime = DateTime.ParseExact(startstr.ToString().Substring(0, 14), "yyyyMMddHHmmss", null);
            endTime = DateTime.ParseExact(endstr.ToString().Substring(0, 14), "yyyyMMddHHmmss", null);
            return ret;
        }

        public static uint SpcChangePin(string oldPin, string newPin)
        {
            // A PIN is sent as UTF-8 bytes, so a non-ASCII PIN's length is its byte count, not its
            // character count.
            byte[] oldt = utf8Encoding.GetBytes(oldPin);
            byte[] newt = utf8Encoding.GetBytes(newPin);
            return _SpcChangePIN(oldt, (uint)oldt.Length, newt, (uint)newt.Length);
        }

        public static uint SpcClearEnv()
        {
            return _SpcClearEnv();
        }

        /// <summary>
        /// Decodes PEM/Base64 text into bytes. The output capacity is the input's byte length,
        /// which fits because Base64 yields 3 bytes per 4 characters; a 1000-byte PEM string gets a
        /// 1000-byte buffer and roughly 750 decoded bytes are copied out. On failure the output is
        /// an empty array rather than null.
        /// </summary>
        public static uint SpcDecodePEM(string inData, out byte[] outData)
        {
            byte[] tempIn = utf8Encoding.GetBytes(inData);
            uint inLen = (uint)tempIn.Length;
            uint datalen = inLen;
            byte[] tempOut = new byte[datalen];
            uint ret = _SpcDecodePEM(tempIn, inLen, tempOut, ref datalen);
            if (ret != 0)
            {
                outData = new byte[0];
                return ret;
            }
            outData = new byte[datalen];
            Array.Copy(tempOut, outData, datalen);
            return ret;
        }

        /// <summary>
        /// Same decode, then the decoded bytes are read back as UTF-8 text; the raw bytes are
        /// returned too.
        /// </summary>
        public static uint SpcDecodePEM(string inData, out string outDataStr, out byte[] outData)
        {
            uint ret = SpcDecodePEM(inData, out outData);
            if (ret != 0)
            {
                outDataStr = string.Empty;
                return ret;
            }
            outDataStr = utf8Encoding.GetString(outData);
            return ret;
        }

        /// <summary>
        /// Capacity is the 4/3 Base64 growth plus 100 bytes of slack for padding and any line
        /// breaks; 300 input bytes give 300 * 4 / 3 + 100 = 500. The written length is copied out
        /// and read as UTF-8, since PEM text is ASCII.
        /// </summary>
        public static uint SpcEncodePEM(byte[] btData, out string PEM)
        {
            uint inLen = (uint)btData.Length;
            uint datalen = ((inLen * 4) / 3) + 100;
            byte[] tempOut = new byte[datalen];
            uint ret = _SpcEncodePEM(btData, inLen, tempOut, ref datalen);
            if (ret != 0)
            {
                PEM = string.Empty;
                return ret;
            }
            byte[] pemtemp = new byte[datalen];
            Array.Copy(tempOut, pemtemp, datalen);
            PEM = utf8Encoding.GetString(pemtemp);
            return ret;
        }

        /// <summary>
        /// Same sizing as the byte overload, but applied to the UTF-8 byte count of the text; a
        /// three-character Chinese string is 9 bytes, giving 9 * 4 / 3 + 100 = 112.
        /// </summary>
        public static uint SpcEncodePEM(string inData, out string PEM)
        {
            byte[] tempIn = utf8Encoding.GetBytes(inData);
            uint inLen = (uint)tempIn.Length;
            uint datalen = ((inLen * 4) / 3) + 100;
            byte[] tempOut = new byte[datalen];
            uint ret = _SpcEncodePEM(tempIn, inLen, tempOut, ref datalen);
            if (ret != 0)
            {
                PEM = string.Empty;
                return ret;
            }
            byte[] pemtemp = new byte[datalen];
            Array.Copy(tempOut, pemtemp, datalen);
            PEM = utf8Encoding.GetString(pemtemp);
            return ret;
        }

        /// <summary>
        /// Reads up to 0x1000 (4096) bytes of attachment data and returns them both raw and as PEM.
        /// If only the PEM step fails, attachInfo still holds the raw bytes while the PEM string is
        /// empty, and the PEM error code is returned.
        /// </summary>
        public static uint SpcGetCardAttachInfo(out string attachInfoPEM, out byte[] attachInfo)
        {
            uint len = 0x1000;
            byte[] tem = new byte[len];
            uint ret = _SpcGetCardAttachInfo(tem, ref len);
            if (ret != 0)
            {
                attachInfoPEM = string.Empty;
                attachInfo = new byte[0];
                return ret;
            }
            attachInfo = new byte[len];
            Array.Copy(tem, attachInfo, len);
            ret = SpcEncodePEM(attachInfo, out attachInfoPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Text getter pattern: a 100-byte buffer, exactly the returned length copied, then decoded
        /// as GB2312; on failure the string is empty rather than null.
        /// </summary>
        public static uint SpcGetCardID(out string cardId)
        {
            uint len = 100;
            byte[] tem = new byte[len];
            uint ret = _SpcGetCardID(tem, ref len);
            if (ret != 0)
            {
                cardId = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            cardId = gb2312Encoding.GetString(data);
            return ret;
        }

        public static uint SpcGetCardUserInfo(out string userInfo)
        {
            // User info gets a larger 2048-byte buffer than the ID getters.
            uint len = 2048;
            byte[] tem = new byte[len];
            uint ret = _SpcGetCardUserInfo(tem, ref len);
            if (ret != 0)
            {
                userInfo = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            userInfo = gb2312Encoding.GetString(data);
            return ret;
        }

        public static uint SpcGetCertNo(out string CertNo)
        {
            uint len = 100;
            byte[] tem = new byte[len];
            uint ret = _SpcGetCertNo(tem, ref len);
            if (ret != 0)
            {
                CertNo = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            CertNo = gb2312Encoding.GetString(data);
            return ret;
        }

        public static uint SpcGetEntID(out string EntID)
        {
            // 0x80 is 128 bytes of capacity.
            uint len = 0x80;
            byte[] tem = new byte[len];
            uint ret = _SpcGetEntID(tem, ref len);
            if (ret != 0)
            {
                EntID = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            EntID = gb2312Encoding.GetString(data);
            return ret;
        }

        public static uint SpcGetEntMode(out string entMode)
        {
            uint len = 0x80;
            byte[] tem = new byte[len];
            uint ret = _SpcGetEntMode(tem, ref len);
            if (ret != 0)
            {
                entMode = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            entMode = gb2312Encoding.GetString(data);
            return ret;
        }

        public static uint SpcGetEntName(out string EntName)
        {
            // Enterprise name capacity is 0x100 (256) bytes, twice that of the ID and mode
            // getters.
            uint len = 0x100;
            byte[] tem = new byte[len];
            uint ret = _SpcGetEntName(tem, ref len);
            if (ret != 0)
            {
                EntName = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            EntName = gb2312Encoding.GetString(data);
            return ret;
        }

        /// <summary>
        /// Raw certificate bytes with a capacity of 0x1000 (4096); on failure an empty array is
        /// returned.
        /// </summary>
        public static uint SpcGetEnvCert(out byte[] envCertByteArray)
        {
            uint len = 0x1000;
            byte[] cert = new byte[len];
            uint ret = _SpcGetEnvCert(cert, ref len);
            if (ret != 0)
            {
                envCertByteArray = new byte[0];
                return ret;
            }
            envCertByteArray = new byte[len];
            Array.Copy(cert, envCertByteArray, len);
            return ret;
        }

        /// <summary>
        /// Adds a PEM form of the same certificate. If PEM encoding fails, the raw bytes are kept
        /// and the encoding error is returned.
        /// </summary>
        public static uint SpcGetEnvCert(out string envCertPEM, out byte[] envCertByteArray)
        {
            uint ret = SpcGetEnvCert(out envCertByteArray);
            if (ret != 0)
            {
                envCertPEM = string.Empty;
                envCertByteArray = new byte[0];
                return ret;
            }
            ret = SpcEncodePEM(envCertByteArray, out envCertPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Code 0 never reaches native code and gets a fixed success text. Every other code,
        /// including the 1 from InitKey and the 30100 from SpcSignPemData, is looked up by the
        /// native library.
        /// </summary>
        public static string SpcGetErrMsg(uint errCode)
        {
            if (errCode == 0)
            {
                return "成功!";
            }
            return _SpcGetErrMsg(errCode);
        }

        /// <summary>
        /// Same fixed 4096-byte read as SpcGetEnvCert, but through the signing-certificate entry
        /// point.
        /// </summary>
        public static uint SpcGetSignCert(out byte[] certByteArray)
        {
            uint len = 0x1000;
            byte[] cert = new byte[len];
            uint ret = _SpcGetSignCert(cert, ref len);
            if (ret != 0)
            {
                certByteArray = new byte[0];
                return ret;
            }
            certByteArray = new byte[len];
            Array.Copy(cert, certByteArray, len);
            return ret;
        }

        public static uint SpcGetSignCert(out string certPEM, out byte[] certByteArray)
        {
            uint ret = SpcGetSignCert(out certByteArray);
            if (ret != 0)
            {
                certPEM = string.Empty;
                certByteArray = new byte[0];
                return ret;
            }
            ret = SpcEncodePEM(certByteArray, out certPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        public static uint SpcGetUName(out string UserName)
        {
            uint len = 0x80;
            byte[] tem = new byte[len];
            uint ret = _SpcGetUName(tem, ref len);
            if (ret != 0)
            {
                UserName = string.Empty;
                return ret;
            }
            byte[] data = new byte[len];
            Array.Copy(tem, data, len);
            UserName = gb2312Encoding.GetString(data);
            return ret;
        }

        /// <summary>
        /// Calls native initialisation directly, with no mutex and no priority setting; InitKey is
        /// the path that does both first.
        /// </summary>
        public static uint SpcInitEnvEx()
        {
            return _SpcInitEnvEx();
        }

        /// <summary>
        /// Capacity is the ciphertext length plus 2048, so a 256-byte input gets 2304 bytes. The
        /// plaintext is returned raw and also PEM-encoded, and a PEM failure keeps the raw bytes.
        /// </summary>
        public static uint SpcRSADecrypt(byte[] szInData, out byte[] szOutDataByteArray, out string szOutDataPEM)
        {
            uint inLen = (uint)szInData.Length;
            uint len = inLen + INIT_LEN;
            byte[] tem = new byte[len];
            uint ret = _SpcRSADecrypt(szInData, inLen, tem, ref len);
            if (ret != 0)
            {
                szOutDataByteArray = new byte[0];
                szOutDataPEM = string.Empty;
                return ret;
            }
            szOutDataByteArray = new byte[len];
            Array.Copy(tem, szOutDataByteArray, len);
            ret = SpcEncodePEM(szOutDataByteArray, out szOutDataPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Unlike decrypt, the capacity is a fixed 2048 bytes whatever the input size. The
        /// certificate goes in as raw bytes, so a null certificate or null data throws at .Length
        /// before any native call.
        /// </summary>
        public static uint SpcRSAEncrypt(byte[] szCert, byte[] szInData, out byte[] szOutDataByteArray, out string szOutDataPEM)
        {
            uint inLen = (uint)szInData.Length;
            uint len = INIT_LEN;
            byte[] tem = new byte[len];
            uint ret = _SpcRSAEncrypt(szCert, (uint)szCert.Length, szInData, inLen, tem, ref len);
            if (ret != 0)
            {
                szOutDataByteArray = new byte[0];
                szOutDataPEM = string.Empty;
                return ret;
            }
            szOutDataByteArray = new byte[len];
            Array.Copy(tem, szOutDataByteArray, len);
            ret = SpcEncodePEM(szOutDataByteArray, out szOutDataPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        public static uint SpcSetInitEnvPriority(string szInitEnvPriority)
        {
            return _SpcSetInitEnvPriority(szInitEnvPriority);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the text. The 0x100-byte buffer comfortably holds a SHA-1
        /// digest, which is 20 bytes, and the digest is returned raw and as PEM.
        /// </summary>
        public static uint SpcSHA1Digest(string szInfo, out string szSha1PEM, out byte[] szSha1ByteArray)
        {
            byte[] infoByte = utf8Encoding.GetBytes(szInfo);
            uint len = (uint)infoByte.Length;
            uint sha1Len = 0x100;
            byte[] tem = new byte[sha1Len];
            uint ret = _SpcSHA1Digest(infoByte, len, tem, ref sha1Len);
            if (ret != 0)
            {
                szSha1PEM = string.Empty;
                szSha1ByteArray = new byte[0];
                return ret;
            }
            szSha1ByteArray = new byte[sha1Len];
            Array.Copy(tem, szSha1ByteArray, sha1Len);
            ret = SpcEncodePEM(szSha1ByteArray, out szSha1PEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 国密099改造，增加sm3算法摘要函数
        /// </summary>
        public static uint SpcSM3Digest(string szInfo, out string szSm3PEM, out byte[] szSm3ByteArray)
        {
            // Identical flow to SpcSHA1Digest; the 256-byte buffer holds the 32-byte SM3 digest.
            byte[] infoByte = utf8Encoding.GetBytes(szInfo);
            uint len = (uint)infoByte.Length;
            uint sm3Len = 0x100;
            byte[] tem = new byte[sm3Len];
            uint ret = _SpcSM3Digest(infoByte, len, tem, ref sm3Len);
            if (ret != 0)
            {
                szSm3PEM = string.Empty;
                szSm3ByteArray = new byte[0];
                return ret;
            }
            szSm3ByteArray = new byte[sm3Len];
            Array.Copy(tem, szSm3ByteArray, sm3Len);
            ret = SpcEncodePEM(szSm3ByteArray, out szSm3PEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Signs raw bytes with a capacity of input length plus 2048. The signature is returned raw
        /// and as PEM, and SpcVerifySignData can decode that PEM for checking.
        /// </summary>
        public static uint SpcSignBytesData(byte[] inData, out string SignDataPEM, out byte[] SignDataByteArray)
        {
            uint inLen = (uint)inData.Length;
            uint len = inLen + INIT_LEN;
            byte[] tem = new byte[len];
            uint ret = _SpcSignData(inData, inLen, tem, ref len);
            if (ret != 0)
            {
                SignDataPEM = string.Empty;
                SignDataByteArray = new byte[0];
                return ret;
            }
            SignDataByteArray = new byte[len];
            Array.Copy(tem, SignDataByteArray, len);
            ret = SpcEncodePEM(SignDataByteArray, out SignDataPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Text entry point: the UTF-8 bytes of the string are what gets signed.
        /// </summary>
        public static uint SpcSignData(string inData, out string SignDataPEM, out byte[] SignDataByteArray)
        {
            byte[] tem = utf8Encoding.GetBytes(inData);
            return SpcSignBytesData(tem, out SignDataPEM, out SignDataByteArray);
        }

        /// <summary>
        /// Goes to Sign.dll with the Cdecl convention rather than to SPSecureAPI, passing the
        /// password as an ANSI C string on every call. Buffer sizing and the PEM step match the
        /// other signing methods.
        /// </summary>
        public static uint SignSm2Data(string inData, string pwd, out string SignDataPEM, out byte[] SignDataByteArray)
        {
            byte[] tem = utf8Encoding.GetBytes(inData);
            uint inLen = (uint)tem.Length;
            uint len = inLen + INIT_LEN;
            byte[] sign = new byte[len];

            uint ret = _Sign(tem, inLen, sign, ref len, pwd);
            if (ret != 0)
            {
                SignDataPEM = string.Empty;
                SignDataByteArray = new byte[0];
                return ret;
            }
            SignDataByteArray = new byte[len];
            Array.Copy(sign, SignDataByteArray, len);
            ret = SpcEncodePEM(SignDataByteArray, out SignDataPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }


        /// <summary>
        /// The caller's bytes are passed unchanged to the no-hash entry point, with capacity of
        /// their length plus 2048. The matching check is SpcVerifySignDataNoHash with the same
        /// bytes.
        /// </summary>
        public static uint SpcSignDataNoHash(byte[] inHash, out string SignDataPEM, out byte[] SignDataByteArray)
        {
            uint inLen = (uint)inHash.Length;
            uint len = inLen + INIT_LEN;
            byte[] tem = new byte[len];
            uint ret = _SpcSignDataNoHash(inHash, inLen, tem, ref len);
            if (ret != 0)
            {
                SignDataPEM = string.Empty;
                SignDataByteArray = new byte[0];
                return ret;
            }
            SignDataByteArray = new byte[len];
            Array.Copy(tem, SignDataByteArray, len);
            ret = SpcEncodePEM(SignDataByteArray, out SignDataPEM);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Passes the UTF-8 bytes of the text itself as the hash input, with no digest computed
        /// here.
        /// </summary>
        public static uint SpcSignDataNoHash0(string inData, out string SignDataPEM, out byte[] SignDataByteArray)
        {
            byte[] tem = utf8Encoding.GetBytes(inData);
            return SpcSignDataNoHash(tem, out SignDataPEM, out SignDataByteArray);
        }

        /// <summary>
        /// Works on Base64 text with the managed Convert class instead of the native PEM routines.
        /// The output is therefore plain Base64 with no line breaks, and stays null, not empty, on
        /// any failure.
        /// </summary>
        public static uint SpcSignPemData(string inPemData, out string SignDataPEM)
        {
            uint ret;
            // These bytes only size the buffer: GB2312 length of the text plus 2048, which is more
            // than the decoded data needs. A null input throws here, before the try, so it does
            // not become 30100.
            byte[] inData = gb2312Encoding.GetBytes(inPemData);
            byte[] SignDataByteArray = new byte[inData.Length + INIT_LEN];
            SignDataPEM = null;
            uint SignDataLen = (uint)(inData.Length + INIT_LEN);
            try
            {
                // Invalid Base64 throws FormatException, which the catch turns into status 30100.
                byte[] temData = Convert.FromBase64String(inPemData);
                ret = _SpcSignData(temData, (uint)temData.Length, SignDataByteArray, ref SignDataLen);
                if (ret == 0)
                {
                    byte[] finalTemByte = new byte[SignDataLen];
                    Array.Copy(SignDataByteArray, finalTemByte, SignDataLen);
                    SignDataPEM = Convert.ToBase64String(finalTemByte);
                }
            }
            catch
            {
                ret = 30100;
            }
            return ret;
        }

        public static uint SpcVerifyPIN(string pin)
        {
            // The PIN is checked as UTF-8 bytes, matching the encoding SpcChangePin uses.
            byte[] pinTmp = utf8Encoding.GetBytes(pin);
            uint nPINLen = (uint)pinTmp.Length;
            return _SpcVerifyPIN(pinTmp, nPINLen);
        }

        /// <summary>
        /// Decodes the certificate and the signature from PEM with the native decoder, takes the
        /// data as UTF-8, and returns the first failing step's code. It accepts the PEM from
        /// SpcGetSignCert and the signature PEM from SpcSignData with the same text, since both
        /// come from SpcEncodePEM.
        /// </summary>
        public static uint SpcVerifySignData(string certDataPEM, string inData, string signDataPEM)
        {
            byte[] certDataByteArray;
            uint ret = SpcDecodePEM(certDataPEM, out certDataByteArray);
            if (ret != 0)
            {
                return ret;
            }

            byte[] inDataTmp = utf8Encoding.GetBytes(inData);
            byte[] signDataTmp;
            ret = SpcDecodePEM(signDataPEM, out signDataTmp);
            if (ret != 0)
            {
                return ret;
            }

            int certDataLen = certDataByteArray.Length;
            int inDataLen = inDataTmp.Length;
            int signDataLen = signDataTmp.Length;

            ret = _SpcVerifySignData(certDataByteArray, (uint)certDataLen, inDataTmp, (uint)inDataLen, signDataTmp,
                                     (uint)signDataLen);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Same as SpcVerifySignData, except the hash bytes are passed through unchanged to the
        /// no-hash native check; a null inHash throws at .Length after both PEM decodes succeed.
        /// </summary>
        public static uint SpcVerifySignDataNoHash(string certDataPEM, byte[] inHash, string signDataPEM)
        {
            byte[] certDataByteArray;
            uint ret = SpcDecodePEM(certDataPEM, out certDataByteArray);
            if (ret != 0)
            {
                return ret;
            }

            byte[] inDataTmp = inHash;
            byte[] signDataTmp;
            ret = SpcDecodePEM(signDataPEM, out signDataTmp);
            if (ret != 0)
            {
                return ret;
            }

            int certDataLen = certDataByteArray.Length;
            int inDataLen = inDataTmp.Length;
            int signDataLen = signDataTmp.Length;

            ret = _SpcVerifySignDataNoHash(certDataByteArray, (uint)certDataLen, inDataTmp, (uint)inDataLen,
                                           signDataTmp, (uint)signDataLen);
            if (ret != 0)
            {
                return ret;
            }
            return ret;
        }
    }
}
