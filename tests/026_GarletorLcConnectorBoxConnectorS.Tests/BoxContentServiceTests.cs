using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Garletor.Lc.Connector.BoxConnectorService;
using Garletor.Lc.Connector.Common.Contract.Exception;
using Xunit;

// One store per test: BOX_STORE_DIR names the folder the Box.V2 stand-in keeps its data in.
public class BoxContentServiceTests : IDisposable
{
    readonly string store = Path.Combine(Path.GetTempPath(), "boxstore-" + Guid.NewGuid().ToString("N"));

    public BoxContentServiceTests() { Environment.SetEnvironmentVariable("BOX_STORE_DIR", store); }

    public void Dispose() { Environment.SetEnvironmentVariable("BOX_STORE_DIR", null); if (Directory.Exists(store)) Directory.Delete(store, true); }

    /// <summary>Signs in as the export target's login window does and returns the stored settings.</summary>
    static async Task<IDictionary<string, string>> SignIn(BoxContentService service, string login)
    {
        var settings = new Dictionary<string, string> { { "client_id", "id" }, { "client_secret", "secret" } };
        var token = await service.Authenticate(settings, login);
        settings.Add("access_token", token.AccessToken);
        settings.Add("refresh_token", token.RefreshToken);
        settings.Add("redirect_uri", "https://localhost");
        settings.Add("expiry_date", token.ExpiryDate.Ticks.ToString());
        settings.Add("expires_in", token.Expires.ToString());
        settings.Add("token_type", token.TokenType);
        return settings;
    }

    static MemoryStream Content(string text) { return new MemoryStream(Encoding.UTF8.GetBytes(text)); }

    [Fact]
    public async Task UploadDownloadDelete()
    {
        var service = new BoxContentService();
        var settings = await SignIn(service, "ann@example.com");
        Assert.Equal("ann@example.com", (await service.GetUserCurrentData(settings)).Login);

        var file = await service.UploadFile(settings, "0", "docs\\bundle.tbtrans", Content("strings"), "de-DE");
        Assert.Equal("bundle_de-DE.tbtrans", file.FullName);
        Assert.Equal(7, file.Size);
        Assert.Equal("0", file.ParentId);
        Assert.Equal(file, await service.GetFileInfo(settings, file.Id));

        using (var reader = new StreamReader(await service.Download(settings, file.Id)))
            Assert.Equal("strings", reader.ReadToEnd());

        Assert.True(await service.DeleteFile(file.Id, settings));
        Assert.Empty(await service.GetFolderOrFileList(settings, "0"));
        await Assert.ThrowsAsync<ConnectorException>(() => service.Download(settings, file.Id));
    }

    [Fact]
    public async Task FoldersHoldTheirEntriesAndEachUserHasOwnRoot()
    {
        var service = new BoxContentService();
        var settings = await SignIn(service, "ann@example.com");
        var folder = await service.CreateFolder(settings, "0", "Projects");
        Assert.Equal("Projects", (await service.GetFolderInfo(settings, folder.Id)).FullName);
        await service.UploadFile(settings, folder.Id, "a.tbtrans", Content("x"));

        var root = await service.GetFolderOrFileList(settings, "0");
        Assert.Equal(new[] { "Projects" }, root.Select(e => e.FullName));
        Assert.IsType<Garletor.Lc.Connector.Common.Contract.ConnectedInfo.ConnectedFolder>(root[0]);
        Assert.Equal(new[] { "a.tbtrans" }, (await service.GetFolderOrFileList(settings, folder.Id)).Select(e => e.FullName));

        var other = new BoxContentService();
        var otherSettings = await SignIn(other, "bob@example.com");
        Assert.Empty(await other.GetFolderOrFileList(otherSettings, "0"));
        await Assert.ThrowsAsync<ConnectorException>(() => other.GetFolderInfo(otherSettings, folder.Id));
    }

    [Fact]
    public async Task SameNameInFolderIsRefusedWithTheServiceMessage()
    {
        var service = new BoxContentService();
        var settings = await SignIn(service, "ann@example.com");
        Assert.True(await service.CanUploadFile(settings, "a.tbtrans", "0"));
        await service.UploadFile(settings, "0", "a.tbtrans", Content("x"));

        var refused = await Assert.ThrowsAsync<ConnectorException>(() => service.CanUploadFile(settings, "a.tbtrans", "0"));
        Assert.Equal("Item with the same name already exists", refused.Message);
        await Assert.ThrowsAsync<ConnectorException>(() => service.UploadFile(settings, "0", "a.tbtrans", Content("y")));
        await Assert.ThrowsAsync<ConnectorException>(() => service.UploadFile(settings, "0", "b.tbtrans", new MemoryStream()));
    }

    [Fact]
    public async Task RefreshReplacesTheTokenAndDisconnectEndsTheSession()
    {
        var service = new BoxContentService();
        var settings = await SignIn(service, "ann@example.com");
        var refreshed = await service.RefreshToken(settings, settings["access_token"]);
        Assert.NotEqual(settings["access_token"], refreshed.AccessToken);
        Assert.True(refreshed.IsValidToken());
        await Assert.ThrowsAsync<ConnectorException>(() => service.RefreshToken(settings, settings["access_token"]));

        var expired = 0;
        var stale = new BoxContentService();
        stale.AccessTokenExpired += (s, e) => expired++;
        stale.ApplySettings(settings);
        await Assert.ThrowsAsync<ConnectorException>(() => stale.GetUserCurrentData(settings));
        Assert.Equal(1, expired);

        settings["access_token"] = refreshed.AccessToken;
        settings["refresh_token"] = refreshed.RefreshToken;
        var fresh = new BoxContentService();
        Assert.Equal("ann@example.com", (await fresh.GetUserCurrentData(settings)).Login);
        await fresh.Disconnect(settings);
        await Assert.ThrowsAsync<ConnectorException>(() => new BoxContentService().GetUserCurrentData(settings));
    }
}
