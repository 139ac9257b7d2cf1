/*
 * Reads pslcmd.dat from the folder of the executing assembly and checks its RSA signature against
 * an embedded public key. The file holds two Base64 parts split by '*': signed data, then an
 * RSA-PSS SHA-512 signature. Any read, format or verification failure makes LoadLicense return
 * null instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Garletor.Passolo.Licensing
{
    public class QuarovioCmdLicense
    {
        public string LoadLicense()
        {
            try
            {
                var passoloquick = File.ReadAllText(GetLicFile()); 
                return DecodeSignedData(passoloquick); 
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string DecodeSignedData(string enc)
        {
            try
            {
                string[] parts = enc.Split('*');
                // Text with no '*' or with several is rejected, e.g. "a*b*c" splits into three
                // parts.
                if (parts.Length != 2)
                    return null; //BAD
                byte[] data = Convert.FromBase64String(parts[0]);

                // The key is a CNG generic public blob, so it is imported in that format before
                // being wrapped in RSACng.
                CngKey pubKey = CngKey.Import(Convert.FromBase64String(PubKey64), CngKeyBlobFormat.GenericPublicBlob);

                byte[] signature = Convert.FromBase64String(parts[1]);
                using (var rsa = new RSACng(pubKey))
                {
                    // The hash and padding must match those used when signing, or valid files fail
                    // to verify.
                    bool ok = rsa.VerifyData(signature, data, HashAlgorithmName.SHA512, RSASignaturePadding.Pss);

                    // signature does not match
                    if (!ok)
                        return null; //BAD
                }

                return Encoding.Unicode.GetString(signature);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string GetLicFile()
        {
            // The name is fixed and sits beside this assembly, not under the CommonApplicationData
            // license path.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "pslcmd.dat";
        }

        private string PubKey64 =
            "UlNBMQAMAAADAAAAgAEAAAAAAAAAAAAAAQABmh0Eo94muUvEUbTq5S3mf9O55bLP/2x4SDmdmMA/ksHdvcqp7OZJavWP0iysLhl6wj5tA+jP794" +
            "IZNTf/jsylTAxCvUkVvDlECPrkTrTcpikfrJD7Y3GzwTA9wEzqSoz/wlMW9JODosQasas+wB3IFuSXDOFWnW7aCEo2/9dSAXNZCfZj4FPcWgx2" +
            "buDG2wUv46d2LEgZE3cohJpwlxgvnXkcJYJgGltblNhi3QcxTVe9WreoW2duZyNsdG3MMlB7v2ZAfhCugGfsWxXnOiulxNYjLK3IDwkMYno6JR" +
            "3xCKs5OL4au7bPIVL0c1Kd3vKjSb1OKDo98nLleyRsdIuOg+cx44V/VLJdFczoXBS5yo3PXANb/QZY/8EKNayPKHo8YEloHOu18VFOTMFxCpOD" +
            "ZyvprlTlNW0nNkzOUu37vBfbRB47YOzcqvV0kh3ZcSdGEKTKRJRSzyTwl9pgqckLiZTDdJTmj8aNy9e1U8VilzPBgSvRoiR41+gisuKRzBR";

    }
}
