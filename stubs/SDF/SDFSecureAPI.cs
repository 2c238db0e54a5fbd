// Stand-in for the SDF crypto device (GM/T 0018 "SDF" cipher machine) and its API. It is not the
// device: it holds its signing keys as PEM private keys ("<keyIndex>.pem", SM2 or RSA) in the folder
// that the setting (environment variable) SDF_KEY_DIR names, by default "sdf" beside the application,
// and computes digests and signatures for real with BouncyCastle. Statuses follow the SDF codes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace BrideRo.SecureAPI
{
    public unsafe class SDFSecureAPI
    {
        public const int SDR_OK = 0;
        public const int SDR_OPENDEVICE = 0x01000005;
        public const int SDR_OPENSESSION = 0x01000006;
        public const int SDR_KEYNOTEXIST = 0x01000008;
        public const int SDR_SIGNERR = 0x0100000D;

        // Open devices (handle → key folder) and sessions (handle → device handle).
        private static readonly Dictionary<IntPtr, string> devices = new Dictionary<IntPtr, string>();
        private static readonly Dictionary<IntPtr, IntPtr> sessions = new Dictionary<IntPtr, IntPtr>();

        public static int OpenDevice(void** phDeviceHandle)
        {
            string dir = Environment.GetEnvironmentVariable("SDF_KEY_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sdf");
            }
            if (!Directory.Exists(dir))
            {
                return SDR_OPENDEVICE;
            }
            IntPtr handle = Marshal.AllocHGlobal(1);
            lock (devices)
            {
                devices[handle] = dir;
            }
            *phDeviceHandle = (void*)handle;
            return SDR_OK;
        }

        public static int CloseDevice(void* hDeviceHandle)
        {
            lock (devices)
            {
                if (!devices.Remove((IntPtr)hDeviceHandle))
                {
                    return SDR_OPENDEVICE;
                }
                foreach (var session in new List<KeyValuePair<IntPtr, IntPtr>>(sessions))
                {
                    if (session.Value == (IntPtr)hDeviceHandle)
                    {
                        CloseSession((void*)session.Key);
                    }
                }
            }
            Marshal.FreeHGlobal((IntPtr)hDeviceHandle);
            return SDR_OK;
        }

        public static int OpenSession(void* hDeviceHandle, void** phSessionHandle)
        {
            lock (devices)
            {
                if (!devices.ContainsKey((IntPtr)hDeviceHandle))
                {
                    return SDR_OPENDEVICE;
                }
                IntPtr handle = Marshal.AllocHGlobal(1);
                sessions[handle] = (IntPtr)hDeviceHandle;
                *phSessionHandle = (void*)handle;
            }
            return SDR_OK;
        }

        public static int CloseSession(void* hSessionHandle)
        {
            lock (devices)
            {
                if (!sessions.Remove((IntPtr)hSessionHandle))
                {
                    return SDR_OPENSESSION;
                }
            }
            Marshal.FreeHGlobal((IntPtr)hSessionHandle);
            return SDR_OK;
        }

        /// <summary>
        /// The certificate's serial number, as hex.
        /// </summary>
        public static uint SpcGetCertNo(X509Certificate x509, out string certNo)
        {
            certNo = x509.GetSerialNumberString();
            return SDR_OK;
        }

        /// <summary>
        /// The certificate itself, base64 DER.
        /// </summary>
        public static uint SpcGetSignCert(X509Certificate x509, out string cert)
        {
            cert = Convert.ToBase64String(x509.Export(X509ContentType.Cert));
            return SDR_OK;
        }

        /// <summary>
        /// SHA-1 digest of the data, base64.
        /// </summary>
        public static int SpcSHA1Digest(void* hSessionHandle, byte[] data, out string digest)
        {
            digest = null;
            if (KeyDir(hSessionHandle) == null)
            {
                return SDR_OPENSESSION;
            }
            digest = Convert.ToBase64String(DigestUtilities.CalculateDigest("SHA-1", data));
            return SDR_OK;
        }

        /// <summary>
        /// Signs the first length bytes with the key at keyIndex (SM3withSM2 for an SM2 key,
        /// SHA1withRSA for an RSA key); the signature is base64.
        /// </summary>
        public static int SpcSignData(void* hSessionHandle, int keyIndex, byte[] data, int length, out string signature)
        {
            signature = null;
            string dir = KeyDir(hSessionHandle);
            if (dir == null)
            {
                return SDR_OPENSESSION;
            }
            string keyFile = Path.Combine(dir, keyIndex + ".pem");
            if (!File.Exists(keyFile))
            {
                return SDR_KEYNOTEXIST;
            }
            try
            {
                object pem;
                using (StreamReader reader = File.OpenText(keyFile))
                {
                    pem = new PemReader(reader).ReadObject();
                }
                AsymmetricKeyParameter key = pem is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)pem).Private : (AsymmetricKeyParameter)pem;
                ISigner signer = SignerUtilities.GetSigner(key is ECPrivateKeyParameters ? "SM3withSM2" : "SHA-1withRSA");
                signer.Init(true, key);
                signer.BlockUpdate(data, 0, length);
                signature = Convert.ToBase64String(signer.GenerateSignature());
                return SDR_OK;
            }
            catch (Exception)
            {
                return SDR_SIGNERR;
            }
        }

        private static string KeyDir(void* hSessionHandle)
        {
            lock (devices)
            {
                IntPtr device;
                string dir;
                return sessions.TryGetValue((IntPtr)hSessionHandle, out device) && devices.TryGetValue(device, out dir) ? dir : null;
            }
        }
    }
}
