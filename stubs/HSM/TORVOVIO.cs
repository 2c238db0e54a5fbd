// Stand-in for the hardware security module (HSM) and its API. It is not the device: it holds its
// keys as PEM files ("<keyIndex>.pem", RSA or SM2 private keys) in the folder that the setting
// (environment variable) HSM_KEY_DIR names, by default "hsm" beside the application, and computes
// digests and signatures for real with BouncyCastle.
using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace CyviZa
{
    /// <summary>
    /// HSM API stand-in: code 0 on success, nonzero with a message on failure.
    /// </summary>
    public class TORVOVIO
    {
        private string keyDir = null;

        public Result OpenDevice()
        {
            string dir = Environment.GetEnvironmentVariable("HSM_KEY_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hsm");
            }
            if (!Directory.Exists(dir))
            {
                return new Result(1, "HSM not found: no key folder " + dir, null);
            }
            keyDir = dir;
            return new Result(0, "OpenDevice OK", null);
        }

        public Result CloseDevice()
        {
            keyDir = null;
            return new Result(0, "CloseDevice OK", null);
        }

        public Result HashDigest(byte[] data)
        {
            return Digest(new Sha1Digest(), data);
        }

        public Result HashDigestSM3(byte[] data)
        {
            return Digest(new SM3Digest(), data);
        }

        public Result SignSha1WithRSA1024(byte[] data, int length, int keyIndex)
        {
            return SignWith("SHA-1withRSA", data, length, keyIndex);
        }

        public Result SignSM3WithSM2(byte[] data, int length, int keyIndex)
        {
            return SignWith("SM3withSM2", data, length, keyIndex);
        }

        private Result Digest(IDigest digest, byte[] data)
        {
            if (keyDir == null)
            {
                return new Result(2, "HSM device is not open", null);
            }
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.BlockUpdate(data, 0, data.Length);
            digest.DoFinal(hash, 0);
            return new Result(0, "HashDigest OK", hash);
        }

        private Result SignWith(string algorithm, byte[] data, int length, int keyIndex)
        {
            if (keyDir == null)
            {
                return new Result(2, "HSM device is not open", null);
            }
            string keyFile = Path.Combine(keyDir, keyIndex + ".pem");
            if (!File.Exists(keyFile))
            {
                return new Result(3, "No key at index " + keyIndex, null);
            }
            try
            {
                object pem;
                using (StreamReader reader = File.OpenText(keyFile))
                {
                    pem = new PemReader(reader).ReadObject();
                }
                AsymmetricKeyParameter key = pem is AsymmetricCipherKeyPair ? ((AsymmetricCipherKeyPair)pem).Private : (AsymmetricKeyParameter)pem;
                bool isSm2 = key is ECPrivateKeyParameters;
                if (isSm2 != algorithm.EndsWith("SM2"))
                {
                    return new Result(4, "Key " + keyIndex + " does not fit " + algorithm, null);
                }
                ISigner signer = SignerUtilities.GetSigner(algorithm);
                signer.Init(true, key);
                signer.BlockUpdate(data, 0, length);
                return new Result(0, Convert.ToBase64String(signer.GenerateSignature()), null);
            }
            catch (Exception ex)
            {
                return new Result(5, ex.Message, null);
            }
        }
    }
}
