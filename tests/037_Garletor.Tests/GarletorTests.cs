using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using PassHost;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WelroVex.Configuration;
using Xunit;

namespace Garletor.Tests
{
    // The add-in keeps one translator per process, reading its settings once: every test shares one host,
    // one data folder and the servers (the cloud API and the MT services on one port).
    public class GarletorTests
    {
        static readonly string Here = Path.GetDirectoryName(new Uri(typeof(GarletorTests).Assembly.CodeBase).LocalPath);
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "garletor-" + Guid.NewGuid().ToString("N"));
        static readonly string Url = FreeUrl();
        static readonly Host Host = Start();
        static readonly LoadedAddIn AddIn = Host.Find("WelroVex");
        static readonly string Ini = Path.Combine(Dir, "addin", "settings.ini");
        static readonly int De = 1031, En = 1033;

        static string FreeUrl()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}";
            l.Stop();
            return url;
        }

        static Host Start()
        {
            string server = Path.Combine(Dir, "server"), addin = Path.Combine(Dir, "addin");
            Directory.CreateDirectory(addin);
            Directory.CreateDirectory(server);
            foreach (var f in Directory.GetFiles(Path.Combine(Here, "data", "server")))
                File.Copy(f, Path.Combine(server, Path.GetFileName(f)));
            new CloudApiServer.CloudApiServer(server, Url + "/").Start();
            new MTServer.MTServer(server, Url).Start();
            File.WriteAllText(Path.Combine(addin, "settings.dat"), new JObject
            {
                ["Version"] = 1,
                ["Auth"] = new JObject { ["Domain"] = "127.0.0.1:1", ["ClientId"] = "test" },
                ["Token"] = new JObject { ["Token"] = "tok-valid", ["TokenExpiration"] = DateTime.Now.AddHours(2) },
                ["Account"] = new JObject { ["LCAccountId"] = "acc1" },
                ["Server"] = new JObject { ["ApiServer"] = Url }
            }.ToString());
            File.WriteAllText(Path.Combine(addin, "settings.ini"),
                "[Google Translate v2]\nActivated=Yes\nAPIKey=test-key\nServiceUrl=" + Url + "/google/\nNoThirdPartyPrompt=Yes\nUseLimit=Yes\nLimitChars=1000\n" +
                "[Microsoft Translator Hub (Azure Subscription)]\nActivated=Yes\nAPIKey=az-key\nServiceUrl=" + Url + "/azure/\n" +
                "[Drarovex Cloud]\nActivated=Yes\nAccount=acc1\nEngines=eng-ende;en-US;de-DE;1\n");
            Host host = new Host();
            host.Load(Path.Combine(Here, "..", "..", "..", "bin"));
            host.Find("WelroVex").PAIAddIn.DataFolder = addin;
            return host;
        }

        static List<CPAITranslation> Translate(string text, int lang1, int lang2, out List<CPAITranslation> sent)
        {
            lock (Host)
                return Host.Translate(AddIn, lang1, lang2, text, out sent, 20000);
        }

        static void SetProfile(string section, string key, string value)
        {
            Kernel32Ini.PrivateProfile.WritePrivateProfileString(section, key, value, Ini);
        }

        static string GetProfile(string section, string key)
        {
            var sb = new System.Text.StringBuilder();
            Kernel32Ini.PrivateProfile.GetPrivateProfileString(section, key, "", sb, 1000, Ini);
            return sb.ToString();
        }

        static object Translator()
        {
            Type component = AddIn.Component.GetType();
            return component.GetMethod("GetTranslator", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { Host.AppTools, AddIn.PAIAddIn });
        }

        static object Provider(string name)
        {
            object translator = Translator();
            return translator.GetType().GetMethod("GetProvider", new[] { typeof(string) }).Invoke(translator, new object[] { name });
        }

        static dynamic LC()
        {
            object provider = Provider("Drarovex Cloud");
            return provider.GetType().GetMethod("GetLC", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(provider, null);
        }

        [Fact]
        public void QueuedTranslationIsSentToTheHostWithItsCookie()
        {
            List<CPAITranslation> sent;
            Translate("Open file", En, De, out sent);
            // the providers answer one after another: wait for all three
            int cookie = sent[0].Cookie;
            for (int i = 0; i < 100 && sent.Count < 3; i++)
            {
                Thread.Sleep(100);
                lock (Host.AppTools.SentTranslations)
                    sent = Host.AppTools.SentTranslations.Where(t => t.Cookie == cookie).ToList();
            }
            Assert.Contains(sent, t => t.Origin == "{{Google}}" && t.Translation == "[de] Open file" && t.Source == "Open file" && t.Match == 200);
            Assert.Contains(sent, t => t.Origin == "Drarovex Cloud" && t.Translation == "[de-DE] Open file");
            Assert.Contains(sent, t => t.Origin == "Microsoft Translator Hub (Azure Subscription)" && t.Translation == "[de] Open file");
            Assert.Single(sent.Select(t => t.Cookie).Distinct());
        }

        [Fact]
        public void PretranslationIsAddedToTheHostsList()
        {
            List<CPAITranslation> sent;
            var added = Translate("Save \"all\"\nnow", En, De, out sent);
            // in the providers' order: Google, the cloud, Azure
            Assert.Equal(new[] { "[de] Save \"all\"\nnow", "[de-DE] Save \"all\"\nnow", "[de] Save \"all\"\nnow" }, added.Select(t => t.Translation));
        }

        [Fact]
        public void CloudEnginesAreListedAndChosenByLanguagePair()
        {
            dynamic lc = LC();
            lc.InitAsync().Wait();
            Assert.True((bool)lc.GetType().GetMethod("IsLoggedIn", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lc, null));
            var engines = ((System.Collections.IEnumerable)lc.GetEngines()).Cast<dynamic>().ToList();
            Assert.Equal(new[] { "eng-ende", "eng-ende2", "eng-enfr" }, engines.Select(e => (string)e.EngineId));
            Assert.Equal("General - NMT", (string)engines[0].Name);

            dynamic translation = lc.Translation;
            Assert.Equal("eng-ende", (string)translation.FindSuitableEngine(En, De).Id);
            // another variant of both languages falls back to the language alone
            Assert.Equal("eng-ende", (string)translation.FindSuitableEngine(2057, 3079).Id);
            Assert.Null(translation.FindSuitableEngine(En, 1036));
            Assert.Equal("[de-DE] Text", (string)lc.Translate(translation.FindSuitableEngine(En, De), "Text"));
        }

        [Fact]
        public void EngineDialogGroupsEnginesByLanguagePairAndReplacesTheSelection()
        {
            dynamic lc = LC();
            lc.InitAsync().Wait();
            var saved = new List<string>(lc.Translation.GetSelectedEngines());
            try
            {
                Type dialog = ((object)lc).GetType().Assembly.GetType("WelroVex.FormLC2Settings");
                List<string> groups = null;
                UiThread.Modal("FormLC2Settings", form =>
                {
                    var boxes = form.Controls.OfType<CheckBox>().ToList();
                    var lists = form.Controls.OfType<ComboBox>().ToList();
                    groups = boxes.Select(b => b.Text + (b.Checked ? " (on)" : "")).ToList();
                    lists[0].SelectedIndex = 1;
                    boxes[1].Checked = true;
                    form.DialogResult = DialogResult.OK;
                    return true;
                }, () => ((Form)Activator.CreateInstance(dialog, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { lc }, null)).ShowDialog());
                Assert.Equal(new[] { "English (United States) > German (Germany) (on)", "English (United States) > French (France)" }, groups);
                Assert.Equal(new[] { "eng-ende2;en-US;de-DE;0", "eng-enfr;en-US;fr-FR;0" }, (IEnumerable<string>)lc.Translation.GetSelectedEngines());
                Assert.Equal("eng-enfr", (string)lc.Translation.FindSuitableEngine(En, 1036).Id);
            }
            finally
            {
                lc.Translation.SetSelectedEngines(saved);
            }
        }

        [Fact]
        public void CloudErrorsAreKeptAsLastError()
        {
            dynamic lc = LC();
            Type info = lc.GetType().Assembly.GetType("WelroVex.LC.Translation.TranslationEngineInfo");
            dynamic wrong = Activator.CreateInstance(info, "eng-enfr;en-US;de-DE;0");
            Assert.Null(lc.Translate(wrong, "Text"));
            Assert.Contains("(400)", (string)lc.GetLastError());
        }

        [Fact]
        public void MonthlyCharacterLimitStopsTheProviderAndANewMonthStartsAtZero()
        {
            string month = (DateTime.Now.Year * 100 + DateTime.Now.Month).ToString();
            try
            {
                SetProfile("Google Translate v2", "CountMonth", month);
                SetProfile("Google Translate v2", "CountCharacter", "990");
                List<CPAITranslation> sent;
                var added = Translate("0123456789", En, De, out sent);
                Assert.DoesNotContain(added, t => t.Origin == "{{Google}}");
                Assert.DoesNotContain(sent, t => t.Origin == "{{Google}}");
                Assert.Contains(Host.AppTools.Log, l => l.Value.Contains("monthly character limit"));
                Assert.Equal("990", GetProfile("Google Translate v2", "CountCharacter"));

                SetProfile("Google Translate v2", "CountMonth", "200001");
                added = Translate("0123456789", En, De, out sent);
                Assert.Contains(added, t => t.Origin == "{{Google}}");
                Assert.Equal(month, GetProfile("Google Translate v2", "CountMonth"));
                Assert.Equal("20", GetProfile("Google Translate v2", "CountCharacter"));
            }
            finally
            {
                SetProfile("Google Translate v2", "CountCharacter", "0");
            }
        }

        [Fact]
        public void WrongKeysAreReportedTheProvidersWayAndTranslateNothing()
        {
            const string google = "Google Translate v2", azure = "Microsoft Translator Hub (Azure Subscription)";
            Action<string, string> key = (provider, value) =>
            {
                SetProfile(provider, "APIKey", value);
                object p = Provider(provider);
                p.GetType().GetMethod("LoadSettings").Invoke(p, null);
            };
            try
            {
                key(google, "wrong");
                key(azure, "wrong");
                int from = Host.AppTools.Log.Count;
                List<CPAITranslation> sent;
                var added = Translate("Close all", En, De, out sent);
                Assert.Equal(new[] { "Drarovex Cloud" }, added.Concat(sent).Select(t => t.Origin).Distinct());
                Func<string, bool> logged = text => Host.AppTools.Log.Skip(from).ToList().Any(l => l.Key == ATLogType.Error && l.Value.Contains(text));
                for (int i = 0; i < 50 && !logged("Check the subscription key"); i++)
                    Thread.Sleep(100);
                Assert.True(logged("API key not valid. Please pass a valid API key."));
                Assert.True(logged("Microsoft Translator (Azure) could not handle the request. Check the subscription key."));
            }
            finally
            {
                key(google, "test-key");
                key(azure, "az-key");
            }
        }

        static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void SetupDialogOpensAndShowsTheSignedInAccount()
        {
            string status = null;
            int rc = -1;
            UiThread.Modal("FormMainSetup", form =>
            {
                status = Find(form, "lblStatus").Text;
                return status.Contains("Alpha") && Find(form, "linkLogout").Visible && Find(form, "linkSettings").Enabled;
            }, () => rc = Host.Setup(AddIn));
            Assert.Equal(0, rc);
            Assert.Equal("Logged in as Alpha ", status);
        }

        [Fact]
        public void ConsentIsAskedUntilTheUserSaysYesAndNotAgain()
        {
            object google = Provider("Google Translate v2");
            FieldInfo noPrompt = google.GetType().GetField("_NoThirdPartyPrompt", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo canActivate = google.GetType().GetMethod("CanActivate");
            noPrompt.SetValue(google, false);
            SetProfile("Google Translate v2", "NoThirdPartyPrompt", "No");
            bool answer = true;
            var answers = new List<bool>();
            foreach (DialogResult result in new[] { DialogResult.No, DialogResult.No, DialogResult.Yes })
                UiThread.Modal("ThirdPartyPrompt", form =>
                {
                    ((CheckBox)form.Controls.OfType<CheckBox>().Single()).Checked = true;
                    form.DialogResult = result;
                    return false;
                }, () => answers.Add((bool)canActivate.Invoke(google, null)));
            // a refusal is not kept: asked again
            Assert.Equal(new[] { false, false, true }, answers);
            Assert.Equal("Yes", GetProfile("Google Translate v2", "NoThirdPartyPrompt"));
            // not asked again
            UiThread.Run(() => answer = (bool)canActivate.Invoke(google, null));
            Assert.True(answer);
        }

        [Fact]
        public void ServiceAddressesComeFromTheConfigurationFileByUICulture()
        {
            CultureInfoSwap(new System.Globalization.CultureInfo("en-US"), () =>
                Assert.Equal("http://127.0.0.1:5080/toolkit", UrlsConfig.Config.TranslationToolkit.GetUrlForCurrentUI()));
            CultureInfoSwap(new System.Globalization.CultureInfo("de-CH"), () =>
                Assert.Equal("http://127.0.0.1:5080/de/toolkit", UrlsConfig.Config.TranslationToolkit.GetUrlForCurrentUI()));
            Assert.Equal("http://127.0.0.1:5080/login", UrlsConfig.Config.LoginUrl);
            var settings = new BestMatchServiceSettings(BestMatchConfigurationSections.GetBestMatchConfigurationSections());
            Assert.Equal("autotranslation", settings.ClientId);
            Assert.Equal(settings.ApplicationInstanceID, new BestMatchServiceSettings(BestMatchConfigurationSections.GetBestMatchConfigurationSections()).ApplicationInstanceID);
        }

        static void CultureInfoSwap(System.Globalization.CultureInfo culture, Action action)
        {
            var saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = culture;
            try { action(); }
            finally { Thread.CurrentThread.CurrentUICulture = saved; }
        }
    }
}
