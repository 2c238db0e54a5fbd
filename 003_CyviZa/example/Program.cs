/*
 * Command-line example that reads an XML message and two DER certificates, then opens the HSM
 * device. It signs the same XML bytes with Sign.Rsa1024Sign and with SignSm2.Sm2Sign, closes the
 * device and prints both results. Each certificate is passed to its signer as base64 of the file's
 * bytes. The exit code is 2 for wrong usage, 1 when the device fails to open or either signature
 * fails, and 0 only when both signatures succeed.
 */
using System;
using System.IO;
using System.Text;
using CyviZa;

namespace CyviZa.Example
{
    /// <summary>
    /// Signs an XML file with both methods through the HSM: RSA-SHA1 with key 16, SM2-SM3 with key 0.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: mono CyviZa.Example.exe <message.xml> <rsa-cert.der> <sm2-cert.der>");
                return 2;
            }
            byte[] xml = File.ReadAllBytes(args[0]);
            TORVOVIO hsm = new TORVOVIO();
            Result result = hsm.OpenDevice();
            // When opening fails, the program returns before any signing, so CloseDevice is not
            // needed on that path.
            if (result.code != 0)
            {
                Console.WriteLine(result.msg);
                return 1;
            }
            Result rsa = new Sign(hsm).Rsa1024Sign(xml, Convert.ToBase64String(File.ReadAllBytes(args[1])), 16);
            Result sm2 = new SignSm2(hsm).Sm2Sign(xml, Convert.ToBase64String(File.ReadAllBytes(args[2])), 0);
            // Both signing calls have to run while the device is open, so the device is closed
            // only after both and before the printing.
            hsm.CloseDevice();
            Print("Rsa1024Sign", rsa);
            Print("Sm2Sign", sm2);
            return rsa.code == 0 && sm2.code == 0 ? 0 : 1;
        }

        private static void Print(string name, Result result)
        {
            Console.WriteLine("== " + name + ": code " + result.code + ", " + result.msg);
            if (result.data != null)
            {
                // When a result carries data, the data is printed as UTF-8 text.
                Console.WriteLine(Encoding.UTF8.GetString(result.data));
            }
        }
    }
}
