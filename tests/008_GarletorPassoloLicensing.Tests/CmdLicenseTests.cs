using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Garletor.Passolo.Licensing;
using Xunit;

// pslcmd.dat is looked for where the licensing assembly lies; each test writes it there.
public class CmdLicenseTests : IDisposable
{
    readonly string _file = Path.GetDirectoryName(typeof(QuarovioCmdLicense).Assembly.Location) + "\\" + "pslcmd.dat";

    public void Dispose()
    {
        File.Delete(_file);
    }

    [Theory]
    [InlineData("no separator")]
    [InlineData("not base64!*QQ==")]
    public void MalformedLicenceIsRejected(string content)
    {
        File.WriteAllText(_file, content);
        Assert.Null(new QuarovioCmdLicense().LoadLicense());
    }

    // Only the built-in public key is trusted, so a licence signed with any other key is refused.
    [Fact]
    public void LicenceSignedWithAnotherKeyIsRejected()
    {
        byte[] text = Encoding.Unicode.GetBytes("Professional");
        byte[] signature;
        using (var rsa = RSA.Create())
        {
            rsa.KeySize = 3072;
            signature = rsa.SignData(text, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
        }
        File.WriteAllText(_file, Convert.ToBase64String(signature) + "*" + Convert.ToBase64String(text));

        Assert.Null(new QuarovioCmdLicense().LoadLicense());
    }
}
