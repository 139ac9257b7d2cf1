// Stand-in for the Box SDK's OAuth layer (Box.V2.Auth). The sign-in service is a plain stand-in: the browser sign-in is not
// rebuilt, and the authorization code handed to AuthenticateAsync is taken as the login (e-mail) of the user who signed in.
// Tokens are issued and checked against the local store (see LocalStore.cs); an expired access token is refreshed with the
// session's refresh token, and a session that cannot be refreshed raises SessionInvalidated.
using System;
using System.Threading.Tasks;
using Box.V2.Config;

namespace Box.V2.Auth
{
    public class OAuthSession
    {
        public OAuthSession(string accessToken, string refreshToken, int expiresIn, string tokenType)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ExpiresIn = expiresIn;
            TokenType = tokenType;
        }

        public string AccessToken { get; private set; }
        public string RefreshToken { get; private set; }
        public int ExpiresIn { get; private set; }
        public string TokenType { get; private set; }
    }

    public class SessionAuthenticatedEventArgs : EventArgs
    {
        public SessionAuthenticatedEventArgs(OAuthSession session) { Session = session; }

        public OAuthSession Session { get; private set; }
    }

    public class AuthRepository
    {
        public AuthRepository(BoxConfig config, OAuthSession session)
        {
            Config = config;
            Session = session;
        }

        public BoxConfig Config { get; private set; }
        public OAuthSession Session { get; private set; }

        public event EventHandler<SessionAuthenticatedEventArgs> SessionAuthenticated;
        public event EventHandler SessionInvalidated;

        public Task<OAuthSession> AuthenticateAsync(string authCode)
        {
            if (string.IsNullOrWhiteSpace(authCode))
                throw LocalStore.Error(400, "invalid_grant", "Invalid authorization code");
            var token = LocalStore.Run(data => data.Issue(data.User(authCode.Trim()).Login));
            return Task.FromResult(Authenticated(token));
        }

        public Task<OAuthSession> RefreshAccessTokenAsync(string accessToken)
        {
            var token = LocalStore.Run(data =>
            {
                var old = data.Tokens.Find(t => t.AccessToken == accessToken);
                if (old == null)
                    throw LocalStore.Error(400, "invalid_grant", "Invalid refresh token");
                data.Tokens.Remove(old);
                return data.Issue(old.Login);
            });
            return Task.FromResult(Authenticated(token));
        }

        public Task LogoutAsync()
        {
            var session = Session;
            if (session != null)
                LocalStore.Run(data => data.Tokens.RemoveAll(t => t.AccessToken == session.AccessToken || t.RefreshToken == session.RefreshToken));
            Session = null;
            return Task.FromResult(0);
        }

        private OAuthSession Authenticated(StoredToken token)
        {
            Session = new OAuthSession(token.AccessToken, token.RefreshToken, LocalStore.TokenLifetime, "bearer");
            SessionAuthenticated?.Invoke(this, new SessionAuthenticatedEventArgs(Session));
            return Session;
        }

        /// <summary>Runs a call of the content service as the signed-in user.</summary>
        internal T Call<T>(Func<StoreData, string, T> action)
        {
            var session = Session;
            StoredToken refreshed = null;
            var login = LocalStore.Run(data =>
            {
                var token = session == null ? null : data.Tokens.Find(t => t.AccessToken == session.AccessToken);
                if (token != null && token.ExpiresAt > DateTime.UtcNow)
                    return token.Login;
                var old = session == null ? null : data.Tokens.Find(t => t.RefreshToken == session.RefreshToken);
                if (old == null)
                    return null;
                data.Tokens.Remove(old);
                refreshed = data.Issue(old.Login);
                return old.Login;
            });
            if (login == null)
            {
                if (session != null)
                    SessionInvalidated?.Invoke(this, EventArgs.Empty);
                throw LocalStore.Error(401, "unauthorized", "The access token is invalid or has expired");
            }
            if (refreshed != null)
                Authenticated(refreshed);
            return LocalStore.Run(data => action(data, login));
        }
    }
}
