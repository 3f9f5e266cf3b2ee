// Stand-in of the publisher SDK's OAuth2 sign-in client (see README.md): a public token is handed out on
// request; the private token comes from signing in with a login (or e-mail) and the password of an
// account of the in-process account server (AccountServer). Answers arrive on the next frame.
using System;
using TorsaNix.Foundation;
using TorsaNix.RestApi;

namespace TorsaNix.OAuth2
{
    public class OAuthError
    {
        public string error_description;
    }

    public class OAuthGate
    {
        internal string publicToken, privateToken, refreshToken;
        internal User user;

        public bool HasPublicToken { get { return publicToken != null; } }
        public bool HasPrivateToken { get { return privateToken != null; } }
        public string RefreshToken { get { return refreshToken; } }
        public string AccessToken { get { return privateToken ?? publicToken; } }
        public User UserDetails { get { return user; } }

        public void GetPublicAccessToken(Action<OAuthError> onDone)
        {
            ServiceQueue.Post(() =>
            {
                if (publicToken == null)
                    publicToken = AccountServer.NewToken(null);
                onDone(null);
            });
        }

        public void LogOut()
        {
            AccountServer.Revoke(privateToken);
            AccountServer.Revoke(refreshToken);
            privateToken = refreshToken = null;
            user = null;
        }

        internal void Grant(AccountServer.Account account)
        {
            privateToken = AccountServer.NewToken(account);
            refreshToken = AccountServer.NewToken(account);
            user = AccountServer.UserOf(account);
        }
    }

    /// <summary>The desktop client: the private token comes through the SSO credential prompt or the refresh token.</summary>
    public class OAuthGateSteam : OAuthGate
    {
        Action<Action<string, string, Action<OAuthError>>, Action, Action> ssoHandler;
        // The last private-token request; every later successful sign-in completes it.
        Action<OAuthError> privateDone;

        public void SetSSOHandler(Action<Action<string, string, Action<OAuthError>>, Action, Action> handler)
        {
            ssoHandler = handler;
        }

        public void GetPrivateAccessToken(Action<OAuthError> onDone)
        {
            privateDone = onDone;
            if (refreshToken != null)
            {
                string refresh = refreshToken;
                ServiceQueue.Post(() =>
                {
                    AccountServer.Account account = AccountServer.ByToken(refresh);
                    if (account != null)
                        Grant(account);
                    else
                        refreshToken = null;
                    onDone(account != null ? null : new OAuthError { error_description = "The session has expired." });
                });
                return;
            }
            if (ssoHandler == null)
                throw new InvalidOperationException("No SSO handler is set to ask for the credentials.");
            ssoHandler(Authenticate, OnSSOSucceeded, OnSSOAbort);
        }

        void Authenticate(string login, string password, Action<OAuthError> onDone)
        {
            ServiceQueue.Post(() =>
            {
                AccountServer.Account account = AccountServer.SignIn(login, password);
                if (account == null)
                {
                    onDone(new OAuthError { error_description = "Invalid login or password." });
                    return;
                }
                Grant(account);
                onDone(null);
            });
        }

        void OnSSOSucceeded()
        {
            if (HasPrivateToken && privateDone != null)
                privateDone(null);
        }

        void OnSSOAbort()
        {
            if (privateDone != null)
                privateDone(new OAuthError { error_description = "Sign-in cancelled." });
        }
    }
}

namespace TorsaNix.Web
{
    public class WebError
    {
        public string error;
    }
}
