using CloudAccess;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CloudAccess.Tests
{
    // Reaches the protected REST helpers the way the export tool's service class does.
    class CloudClient : LanguageCloudSupport
    {
        public CloudClient(string path) : base(path) { }
        public Task<LCRequest<List<LCAccount>>> List(string cmd, LCRequestOptions options = null) => ReadItems<LCAccount>(cmd, options);
        public Task<LCRequest<LCAccount>> Item(string cmd) => ReadItem<LCAccount>(cmd);
    }

    class Page : LCRequestOptions
    {
        int Top, Skip;
        public Page(int top, int skip) { Top = top; Skip = skip; }
        public override string appendParams(string url) => $"{url}{(url.Contains("?") ? "&" : "?")}top={Top}&skip={Skip}";
    }

    public class CloudAccessTests : IDisposable
    {
        readonly string Dir = Path.Combine(Path.GetTempPath(), "cloudaccess-" + Guid.NewGuid().ToString("N"));
        readonly string ConfigDir;
        readonly CloudApiServer.CloudApiServer Server;
        readonly string Url;

        public CloudAccessTests()
        {
            string data = Path.Combine(Dir, "server");
            ConfigDir = Path.Combine(Dir, "config");
            Directory.CreateDirectory(ConfigDir);
            Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CloudAccessTests).Assembly.CodeBase).LocalPath), "data"), data);
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/";
            l.Stop();
            Server = new CloudApiServer.CloudApiServer(data, Url);
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Dir, true);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        void WriteSettings(string token, DateTime expires, string accountId = null, string refresh = null)
        {
            var settings = new JObject
            {
                ["Version"] = 1,
                ["Auth"] = new JObject { ["Domain"] = "127.0.0.1:1", ["ClientId"] = "test" },
                ["Token"] = new JObject { ["Token"] = token, ["TokenExpiration"] = expires, ["RefreshToken"] = refresh },
                ["Account"] = new JObject { ["LCAccountId"] = accountId },
                ["Server"] = new JObject { ["ApiServer"] = Url }
            };
            File.WriteAllText(Path.Combine(ConfigDir, "settings.dat"), settings.ToString());
        }

        JObject SavedSettings() => JObject.Parse(File.ReadAllText(Path.Combine(ConfigDir, "settings.dat")));

        [Fact]
        public void SilentSignInWithStoredTokenSelectsSavedAccount()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc2");
            LCValidatedAcount result = new LanguageCloudSupport(ConfigDir).TryLogin();

            Assert.Equal("acc2", result.Account.id);
            Assert.Equal(new[] { "Alpha", "Beta" }, result.Accounts.ConvertAll(a => a.name));
            Assert.Equal("acc2", (string)SavedSettings()["Account"]["LCAccountId"]);
        }

        [Fact]
        public void UnknownSavedAccountFallsBackToFirst()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "gone");
            var support = new LanguageCloudSupport(ConfigDir);
            Assert.Equal("acc1", support.TryLogin().Account.id);
            Assert.Equal("Alpha", support.GetCurrentAccount().Name);
            Assert.Equal("http://alpha.example", support.GetCurrentAccount().BaseURL);
        }

        [Fact]
        public async Task TokenNearExpiryWithoutRefreshIsNotUsed()
        {
            WriteSettings("tok-valid", DateTime.Now.AddMinutes(20));
            var support = new LanguageCloudSupport(ConfigDir);
            support.LoadConfig();
            var res = await support.Login(false);
            Assert.True(res.IsError);
            Assert.Equal("invalid token", res.Error);
        }

        [Fact]
        public async Task RejectedTokenReportsServerError()
        {
            WriteSettings("tok-revoked", DateTime.Now.AddHours(2), "acc1");
            var support = new LanguageCloudSupport(ConfigDir);
            support.LoadConfig();
            var res = await support.Login(false);
            Assert.True(res.IsError);
            Assert.StartsWith("Server returned unauthorized code with the following message: Invalid credentials.", res.Error);
        }

        [Fact]
        public async Task ListsArePagedAndReadWithSavedTenant()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc1");
            var client = new CloudClient(ConfigDir);
            client.LoadConfig();

            var page = await client.List("/translation-engines?fields=name", new Page(2, 2));
            Assert.False(page.IsError);
            Assert.Equal("te3", Assert.Single(page.Data).id);
            Assert.EndsWith("/public-api/v1/translation-engines?fields=name&top=2&skip=2", page.request);
        }

        [Fact]
        public async Task TemporaryAccountWinsOverSavedOneUntilCleared()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc1");
            var client = new CloudClient(ConfigDir);
            client.LoadConfig();

            client.SwitchAccountTemporary("acc2");
            var denied = await client.List("/pricing-models");
            Assert.True(denied.IsError);
            Assert.Equal("forbidden", denied.ErrorCode);

            client.SwitchAccountTemporary(null);
            var own = await client.List("/translation-engines");
            Assert.Equal(3, own.Data.Count);
        }

        [Fact]
        public async Task TemporarySwitchToTheSavedAccountEndsTheOverride()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc1");
            var client = new CloudClient(ConfigDir);
            client.LoadConfig();

            client.SwitchAccountTemporary("acc2");
            client.SwitchAccountTemporary("acc1");
            var own = await client.List("/translation-engines");
            Assert.False(own.IsError, own.Error);
            Assert.Equal(3, own.Data.Count);
        }

        [Fact]
        public async Task ReadErrorsAreReported()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc1");
            var client = new CloudClient(ConfigDir);
            client.LoadConfig();

            var missing = await client.List("/projects/x1/target-files");
            Assert.True(missing.IsError);
            Assert.Equal("notFound", missing.ErrorCode);
            Assert.Equal("Server returned notFound code with the following message: Project not found.\nname: projectId code: notFound value: x1\n", missing.Error);

            // A single project is no list: its body has no "items".
            var noItems = await client.List("/projects/p1");
            Assert.True(noItems.IsError);
            Assert.StartsWith("Bad response, no items found [", noItems.Error);

            var item = await client.Item("/projects/p1");
            Assert.Equal("Demo", item.Data.name);

            client.GetConfig().Token = new CloudToken();
            var noToken = await client.List("/translation-engines");
            Assert.Equal("Invalid token", noToken.Error);
        }

        [Fact]
        public async Task LogoutForgetsTokenAndAccount()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc2");
            var support = new LanguageCloudSupport(ConfigDir);
            support.LoadConfig();
            Assert.False((await support.Login(false)).IsError);
            // The sign-out page opens in a window, so it starts on the UI thread as from the dialog.
            Task logout = null;
            UiThread.Run(() => logout = support.Logout());
            Assert.True(logout.Wait(10000));
            Assert.Null(support.TryLogin());
            Assert.Null(SavedSettings()["Account"]["LCAccountId"]);
        }

        [Fact]
        public void SetupDialogShowsAccountsAndSavesTheChosenOne()
        {
            WriteSettings("tok-valid", DateTime.Now.AddHours(2), "acc1");
            LCValidatedAcount result = null;
            UiThread.Run(() =>
            {
                var form = new LanguageCloudSetupForm(ConfigDir);
                var accounts = (ComboBox)typeof(LanguageCloudSetupForm).GetField("cbAccounts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    if (accounts.Items.Count == 2 || ++ticks > 100)
                    {
                        timer.Stop();
                        if (accounts.Items.Count == 2)
                            accounts.SelectedIndex = 1;
                        form.Close();
                    }
                };
                timer.Start();
                result = form.RunSetup();
            });

            Assert.Equal("acc2", result.Account.id);
            Assert.Equal("acc2", (string)SavedSettings()["Account"]["LCAccountId"]);
        }
    }
}
