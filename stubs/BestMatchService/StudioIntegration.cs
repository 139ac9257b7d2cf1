// Stand-in for the vendor cloud client's studio-integration and desktop-platform parts that are not in 037
// (sign-in credential store, account and view-model helpers, WPF event aggregator and commands): only the
// members 037's WPF sign-in views call. Compiled into 037 (WelroVex) with the rest of the client stand-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Input;
using System.Xml.Linq;
using Garletor.BestMatchService.Contracts.Identity;

namespace Garletor.BestMatchService.Common.Exceptions
{
    public class LanguageCloudNoSubscriptionException : Exception
    {
        public LanguageCloudNoSubscriptionException(string message) : base(message) { }
    }
}

namespace Garletor.BestMatchService.Contracts.Identity
{
    public interface IAccount
    {
        string Id { get; }
        string OosId { get; }
        string Name { get; }
        string FullName { get; set; }
    }
}

namespace Garletor.BestMatchServiceStudioIntegration.Common.UI.Utils
{
    /// <summary>View-model base: raises PropertyChanged when a field changes.</summary>
    public abstract class ViewModelValidationBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}

namespace Garletor.Desktop.Platform.Services
{
    public interface IEventAggregator
    {
        IEventStream<T> GetEvent<T>();
        void Publish<T>(T message);
    }

    public interface IEventStream<T>
    {
        IDisposable Subscribe(Action<T> handler);
    }

    /// <summary>Hands each published message to the subscribers of its type, on the publishing thread.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _streams = new Dictionary<Type, object>();

        public IEventStream<T> GetEvent<T>()
        {
            lock (_streams)
            {
                object stream;
                if (!_streams.TryGetValue(typeof(T), out stream))
                    _streams[typeof(T)] = stream = new EventStream<T>();
                return (IEventStream<T>)stream;
            }
        }

        public void Publish<T>(T message)
        {
            ((EventStream<T>)GetEvent<T>()).Publish(message);
        }

        private class EventStream<T> : IEventStream<T>
        {
            private readonly List<Action<T>> _handlers = new List<Action<T>>();

            public IDisposable Subscribe(Action<T> handler)
            {
                lock (_handlers)
                    _handlers.Add(handler);
                return new Subscription(() => { lock (_handlers) _handlers.Remove(handler); });
            }

            public void Publish(T message)
            {
                Action<T>[] handlers;
                lock (_handlers)
                    handlers = _handlers.ToArray();
                foreach (var handler in handlers)
                    handler(message);
            }
        }

        private class Subscription : IDisposable
        {
            private Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }
}

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.ViewModel
{
    public interface IAuthentificationViewModel
    {
    }

    public class ExtractedAuthorizationCodeEvent
    {
        public ExtractedAuthorizationCodeEvent(bool hasExtractedAuth)
        {
            HasExtractedAuth = hasExtractedAuth;
        }

        public bool HasExtractedAuth { get; }
    }

    public class WebBrowserStartedNavigating
    {
        public WebBrowserStartedNavigating(bool hasStartedNavigating)
        {
            HasStartedNavigating = hasStartedNavigating;
        }

        public bool HasStartedNavigating { get; }
    }

    /// <summary>The account choice page: the accounts offered and the one selected.</summary>
    public class AccountsLoginViewModel : UI.Utils.ViewModelValidationBase, IAuthentificationViewModel
    {
        private IList<IAccount> _accounts;
        private IAccount _selectedAccount;

        public IList<IAccount> Accounts
        {
            get => _accounts;
            set => SetField(ref _accounts, value, nameof(Accounts));
        }

        public IAccount SelectedAccount
        {
            get => _selectedAccount;
            set => SetField(ref _selectedAccount, value, nameof(SelectedAccount));
        }

        public void ShowAccountSelection(IList<IAccount> accounts)
        {
            Accounts = accounts;
            SelectedAccount = accounts.FirstOrDefault();
        }
    }
}

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.Helpers
{
    public static class UnixTimeConverter
    {
        public static DateTime? ConvertDateTimeFromUnixTime(long? seconds)
        {
            if (seconds == null)
                return null;
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds.Value).ToLocalTime();
        }
    }

    public static class JwtExtractor
    {
        /// <summary>The token's "exp" claim (seconds since 1970), null when the token has none.</summary>
        public static long? ExtractJwtAccessTokenExpirationClaim(string accessToken)
        {
            var token = new JwtSecurityTokenHandler().ReadJwtToken(accessToken);
            var exp = token.Claims.FirstOrDefault(c => c.Type == "exp");
            return exp == null ? (long?)null : long.Parse(exp.Value);
        }
    }

    /// <summary>Refuses a token reply without an access token or whose access token has expired.</summary>
    public class AccessTokenValidationService
    {
        public void Validate(AccessTokenResponse response)
        {
            if (response == null || string.IsNullOrEmpty(response.AccessToken))
                throw new AuthenticationException("No access token.");
            var expires = UnixTimeConverter.ConvertDateTimeFromUnixTime(JwtExtractor.ExtractJwtAccessTokenExpirationClaim(response.AccessToken));
            if (expires != null && expires < DateTime.Now)
                throw new AuthenticationException("The access token has expired.");
        }
    }

    public static class LanguageCloudUriHelper
    {
        /// <summary>Puts the current access token where the url holds the placeholder.</summary>
        public static string GetSecureUrl(string url, string placeholder)
        {
            return url.Replace(placeholder, Uri.EscapeDataString(BestMatchService.Common.ApiContext.Current.AccessToken ?? string.Empty));
        }
    }

    public delegate void DHTMLEvent(mshtml.IHTMLEventObj e);

    /// <summary>A script event handler for the browser's document: its default member calls Handler.</summary>
    [ComVisible(true)]
    public class DHTMLEventHandler
    {
        public DHTMLEvent Handler;
        private readonly dynamic _document;

        public DHTMLEventHandler(dynamic document)
        {
            _document = document;
        }

        [DispId(0)]
        public void Call()
        {
            Handler?.Invoke(_document.parentWindow.@event);
        }
    }
}

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.Model
{
    public enum AccountType
    {
        None,
        ApiKey,
        AccessToken
    }

    /// <summary>What the sign-in keeps between sessions, written as XML.</summary>
    public class CredentialData
    {
        public AccountType AccountType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ApiKey { get; set; }
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessExpirationDateTime { get; set; }
        public string SelectedTenantId { get; set; }
        public string SelectedAccountId { get; set; }

        public void SetForApiKey(string apiKey)
        {
            Clear();
            AccountType = AccountType.ApiKey;
            ApiKey = apiKey;
        }

        public void SetForAccessTokens(AccessTokenResponse response)
        {
            AccountType = AccountType.AccessToken;
            ApiKey = null;
            AccessToken = response?.AccessToken;
            IdToken = response?.IdToken;
            RefreshToken = response?.RefreshToken;
        }

        public void SetAccountIds(string tenantId, string accountId)
        {
            SelectedTenantId = tenantId;
            SelectedAccountId = accountId;
        }

        public void SetTokens(string accessToken)
        {
            AccessToken = accessToken;
        }

        public void Clear()
        {
            AccountType = AccountType.None;
            UserName = Password = ApiKey = AccessToken = IdToken = RefreshToken = SelectedTenantId = SelectedAccountId = null;
            AccessExpirationDateTime = null;
        }

        public XElement ToXml()
        {
            return new XElement("Credential",
                new XElement("AccountType", AccountType),
                new XElement("UserName", UserName ?? ""),
                new XElement("ApiKey", ApiKey ?? ""),
                new XElement("AccessToken", AccessToken ?? ""),
                new XElement("IdToken", IdToken ?? ""),
                new XElement("RefreshToken", RefreshToken ?? ""),
                new XElement("SelectedTenantId", SelectedTenantId ?? ""),
                new XElement("SelectedAccountId", SelectedAccountId ?? ""));
        }

        public static CredentialData FromXml(XElement element)
        {
            Func<string, string> value = name => (string)element.Element(name) is string s && s.Length > 0 ? s : null;
            AccountType type;
            Enum.TryParse(value("AccountType"), out type);
            return new CredentialData
            {
                AccountType = type,
                UserName = value("UserName"),
                ApiKey = value("ApiKey"),
                AccessToken = value("AccessToken"),
                IdToken = value("IdToken"),
                RefreshToken = value("RefreshToken"),
                SelectedTenantId = value("SelectedTenantId"),
                SelectedAccountId = value("SelectedAccountId")
            };
        }
    }

    public interface ILanguageCloudCredentialRepository
    {
        CredentialData Load(string credentialString);
        CredentialData Load(XElement element);
        void Save(CredentialData data, bool persist);
    }

    /// <summary>Keeps the credential in the credential cache's file; nothing is written when not persisted.</summary>
    public class LanguageCloudCredentialRepository : ILanguageCloudCredentialRepository
    {
        public CredentialData Load(string credentialString)
        {
            return string.IsNullOrEmpty(credentialString) ? new CredentialData() : CredentialData.FromXml(XElement.Parse(credentialString));
        }

        public CredentialData Load(XElement element)
        {
            return element == null ? new CredentialData() : CredentialData.FromXml(element);
        }

        public void Save(CredentialData data, bool persist)
        {
            if (persist)
                LanguageCloudCredentialCache.Save(data.ToXml(), WelroVex.LC.Base.GlobalServices.GetCredentialsFilePath());
        }
    }
}
