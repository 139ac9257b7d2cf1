using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Box.V2.Models;
using Garletor.Lc.Connector.BoxCollaborationService;
using Garletor.Lc.Connector.BoxConnectorService;
using Garletor.Lc.Connector.Common.Contract.Exception;
using Xunit;

// One store per test: BOX_STORE_DIR names the folder the Box.V2 stand-in keeps its data in.
public class CollaborationServiceTests : IDisposable
{
    readonly string store = Path.Combine(Path.GetTempPath(), "boxstore-" + Guid.NewGuid().ToString("N"));

    public CollaborationServiceTests() { Environment.SetEnvironmentVariable("BOX_STORE_DIR", store); }

    public void Dispose() { Environment.SetEnvironmentVariable("BOX_STORE_DIR", null); if (Directory.Exists(store)) Directory.Delete(store, true); }

    /// <summary>Signs in through the content service as the export target does; returns the settings it stores.</summary>
    static async Task<IDictionary<string, string>> SignIn(string login)
    {
        var settings = new Dictionary<string, string> { { "client_id", "id" }, { "client_secret", "secret" } };
        var token = await new BoxContentService().Authenticate(settings, login);
        settings.Add("access_token", token.AccessToken);
        settings.Add("refresh_token", token.RefreshToken);
        settings.Add("redirect_uri", "https://localhost");
        settings.Add("expiry_date", token.ExpiryDate.Ticks.ToString());
        settings.Add("expires_in", token.Expires.ToString());
        settings.Add("token_type", token.TokenType);
        return settings;
    }

    [Fact]
    public async Task ShareAcceptListAndRemove()
    {
        var ann = await SignIn("ann@example.com");
        var bob = await SignIn("bob@example.com");
        var file = await new BoxContentService().UploadFile(ann, "0", "project.tbulic", new MemoryStream(Encoding.UTF8.GetBytes("bundle")));

        var annService = new CollaborationService(ann);
        var created = await annService.CreateCollaboration(file.Id, BoxType.file, "bob@example.com");
        Assert.Equal("pending", created.Status);
        Assert.Equal("ann@example.com", created.CreatedBy.Login);
        Assert.Equal("bob@example.com", (created.AccessibleBy as BoxUser).Login);

        var bobService = new CollaborationService();
        bobService.ApplySetting(bob);
        var pending = await bobService.GetPendingCollaborations();
        Assert.Equal(created.Id, pending.Entries.Single().Id);
        var accepted = await bobService.UpdateCollaboration(created.Id, "accepted");
        Assert.Equal("accepted", accepted.Status);
        Assert.Empty((await bobService.GetPendingCollaborations()).Entries);

        var shared = await bobService.GetCollaborations("0");
        Assert.Equal("project.tbulic", shared.Entries.Single().Item.Name);
        Assert.Equal(created.Id, (await annService.GetCollaborations("0")).Entries.Single().Id);

        await annService.RemoveCollaboration(created.Id);
        Assert.Empty((await bobService.GetCollaborations("0")).Entries);
        var gone = await Assert.ThrowsAsync<ConnectorException>(() => annService.GetCollaboration(created.Id));
        Assert.Equal("GetCollaboration failed: Not Found", gone.Message);
    }

    [Fact]
    public async Task ErrorsCarryTheServiceCode()
    {
        var ann = await SignIn("ann@example.com");
        var service = new CollaborationService(ann);
        var missing = await Assert.ThrowsAsync<ConnectorException>(() => service.CreateCollaboration("999", BoxType.file, "bob@example.com"));
        Assert.Equal("CreateCollaboration failed:not_found", missing.Message);

        var file = await new BoxContentService().UploadFile(ann, "0", "p.tbulic", new MemoryStream(new byte[] { 1 }));
        var created = await service.CreateCollaboration(file.Id, BoxType.file, "bob@example.com");
        var notInvited = await Assert.ThrowsAsync<ConnectorException>(() => service.UpdateCollaboration(created.Id, "accepted"));
        Assert.NotNull(notInvited.InnerException);
        var notRemoved = await Assert.ThrowsAsync<ConnectorException>(() => service.RemoveCollaboration("999"));
        Assert.Equal("RemoveCollaboration failed: ", notRemoved.Message);
    }

    [Fact]
    public async Task EndedSessionRaisesAccessTokenExpired()
    {
        var ann = await SignIn("ann@example.com");
        var service = new CollaborationService(ann);
        var expired = 0;
        service.AccessTokenExpired += (s, e) => expired++;
        Assert.Empty((await service.GetPendingCollaborations()).Entries);

        await new BoxContentService().Disconnect(ann);
        await Assert.ThrowsAsync<ConnectorException>(() => service.GetPendingCollaborations());
        Assert.Equal(1, expired);
    }
}
