using System;
using System.Collections.Generic;
using System.IO;
using BrideRo.SecureAPI;
using BrideRo.SecureAPI.SignatureCert;

/// <summary>
/// Signs the XML files named on the command line with the IC card (CustomIkey) and writes each
/// DxpMsg envelope beside its file as "&lt;file&gt;.dxp.xml".
/// Usage: mono BrideRo.SecureAPI.Example.exe PIN SENDER_ID RECEIVER_ID MSG_TYPE FILE.xml...
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 5)
        {
            Console.Error.WriteLine("usage: BrideRo.SecureAPI.Example.exe PIN SENDER_ID RECEIVER_ID MSG_TYPE FILE.xml...");
            return 2;
        }
        var xmlList = new Dictionary<string, string>();
        for (int i = 4; i < args.Length; i++)
        {
            xmlList[Path.GetFullPath(args[i])] = File.ReadAllText(args[i]);
        }
        List<CertFileInfo> signed = CustomIkey.DxpMsgSignForXmlPem(xmlList, args[0], args[1], args[2], args[3]);
        if (signed == null)
        {
            Console.Error.WriteLine("The card could not be initialized (see CARD_CERT, CARD_KEY, CARD_PIN).");
            return 1;
        }
        foreach (CertFileInfo info in signed)
        {
            string target = info.SourceFilePath + ".dxp.xml";
            File.WriteAllBytes(target, info.CertFile);
            Console.WriteLine(info.CertFileNo + " " + target);
        }
        Console.WriteLine(signed.Count + " of " + xmlList.Count + " signed");
        return signed.Count == xmlList.Count ? 0 : 1;
    }
}
