using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Linq;
using Garletor.Lc.Connector.Common;
using Garletor.Lc.Connector.Common.Contract.Authorization;
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;
using Xunit;

public class ConnectorCommonTests
{
    [Fact]
    public void IdentityEncodesAndDecodesBack()
    {
        var json = ConnectedSystemIdentityExtension.Encode("42", "a/b/c.txt", "7", "c.txt");
        var identity = ConnectedSystemIdentityExtension.Decode(json);
        Assert.Equal(new[] { "42", "a/b/c.txt", "7", "c.txt" }, new[] { identity.Id, identity.Reference, identity.ParentId, identity.Name });
        Assert.True(identity.IsValid);

        Assert.Equal(string.Empty, ConnectedSystemIdentityExtension.Encode(null, " ", null));
        Assert.False(ConnectedSystemIdentityExtension.Decode("").IsValid);
        Assert.Equal("a/b/", ConnectedSystemIdentityExtension.GetParentFolder("a/b/c.txt"));
    }

    [Fact]
    public void OAuthTokenRoundTripsThroughItsDataContract()
    {
        var serializer = new DataContractJsonSerializer(typeof(OAuthToken));
        var read = (OAuthToken)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(
            "{\"access_token\":\"at\",\"refresh_token\":\"rt\",\"token_type\":\"bearer\",\"expires_in\":3600}")));
        Assert.True(read.IsValidToken());
        Assert.InRange(read.Expires, 3590, 3600);

        var stream = new MemoryStream();
        serializer.WriteObject(stream, read);
        stream.Position = 0;
        var back = (OAuthToken)serializer.ReadObject(stream);
        Assert.InRange((back.ExpiryDate.ToUniversalTime() - read.ExpiryDate.ToUniversalTime()).TotalSeconds, -1, 1);
        Assert.Equal("rt", back.RefreshToken);

        var expired = new OAuthToken { AccessToken = "at", ExpiryDate = DateTime.UtcNow.AddMinutes(-1) };
        Assert.False(expired.IsValidToken());
        Assert.True(expired.Expires < 0);
        Assert.False(new OAuthToken { ExpiryDate = DateTime.UtcNow.AddHours(1) }.IsValidToken());
    }

    [Fact]
    public void XmlHelperStripsDeclarationsSoTheContentParses()
    {
        var content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<a><?xml version=\"1.0\" encoding=\"utf-8\"?><b>x</b></a>";
        var normalized = XmlHelper.RemoveInvalidHeader(content);
        Assert.Equal("<a><b>x</b></a>", normalized);
        Assert.Equal("x", XElement.Parse(normalized).Element("b").Value);
    }

    [Fact]
    public void EntriesCompareByAllFieldsAndKind()
    {
        var time = new DateTime(2020, 1, 2);
        var file = new ConnectedFile("a\\b.txt", "1", "0", 5, "file", time);
        Assert.Equal("a/b.txt", file.FullName);
        Assert.True(file == new ConnectedFile("a/b.txt", "1", "0", 5, "file", time) { ProviderName = "other" });
        Assert.False(file == new ConnectedFile("a/b.txt", "1", "0", 6, "file", time));
        Assert.False(new ConnectedFile("a/", "1", "0") { LastWriteTime = time } == new ConnectedFolder("a/", "1", "0", time));
        Assert.Throws<ArgumentNullException>(() => new ConnectedFolder(" "));
    }

    [Fact]
    public void ConvertorRoundTripsStringsAndFormatsEpochSeconds()
    {
        Assert.Equal("1970 01 02 00:00:00", SystemConvertor.SecondsToDateTime("86400"));
        Assert.Equal("h\u00e9", Encoding.UTF8.GetString(SystemConvertor.StreamToBytes(SystemConvertor.StringToStream("h\u00e9"))));
    }
}
