// Stand-in of the publisher's account REST API client (see README.md): user search by e-mail and login,
// sign-up, password reset and per-game data, served by an in-process account server that holds the
// accounts of this process (keyed by login and e-mail) and their game data. Answers arrive on the next frame.
using System;
using System.Collections.Generic;
using RentaBex.Common.Plugin.Domain;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.IdentityAndLicensing;
using TorsaNix.Foundation;
using TorsaNix.OAuth2;
using TorsaNix.Web;
using UnityEngine;
using UnityEngine.Host;

namespace TorsaNix.RestApi
{
    public class User
    {
        public class Partner
        {
            public int partnerId;
        }

        public string LoginName;
        public int UserId;
        public string Email;
        public string Avatar;
        public Partner[] Partners;
    }

    public class UserSearchResult
    {
        public int UserId;
        public string LoginName;
    }

    public class PaginatedResult<T>
    {
        public int TotalElement;
        public List<T> Elements = new List<T>();
    }

    [Flags]
    public enum Extras
    {
        None = 0
    }

    public class ShowcaseProduct
    {
        public string Name;
    }

    /// <summary>The in-process account server: accounts live as long as the process (or until Runtime.Reset).</summary>
    public static class AccountServer
    {
        internal class Account
        {
            public int Id;
            public string Login, Email, Password;
            public readonly Dictionary<string, Dictionary<string, string>> GameData = new Dictionary<string, Dictionary<string, string>>();
            public readonly List<int> Buddies = new List<int>(), Ignores = new List<int>();
        }

        static readonly List<Account> accounts = new List<Account>();
        static readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        static int lastToken;

        static AccountServer()
        {
            Runtime.ResetHooks += () => { accounts.Clear(); tokens.Clear(); lastToken = 0; };
        }

        /// <summary>For tests: makes an account as sign-up does and returns its user id.</summary>
        public static int AddAccount(string login, string password, string email)
        {
            string error = SignUp(login, password, email, out Account account);
            if (error != null)
                throw new ArgumentException(error);
            return account.Id;
        }

        internal static string SignUp(string login, string password, string email, out Account account)
        {
            account = null;
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(email))
                return "Login, password and e-mail are required.";
            if (ByLogin(login) != null)
                return "Login already in use.";
            if (ByEmail(email) != null)
                return "E-mail already in use.";
            account = new Account { Id = accounts.Count + 1, Login = login, Email = email, Password = password };
            accounts.Add(account);
            return null;
        }

        internal static Account ByLogin(string login) { return accounts.Find(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase)); }
        internal static Account ByEmail(string email) { return accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)); }
        internal static Account ById(int id) { return accounts.Find(a => a.Id == id); }

        internal static Account SignIn(string login, string password)
        {
            Account account = ByLogin(login) ?? ByEmail(login);
            return account != null && account.Password == password ? account : null;
        }

        /// <summary>A new token; a null account makes a public (client) token.</summary>
        internal static string NewToken(Account account)
        {
            string token = (account == null ? "pub-" : "usr-") + ++lastToken;
            if (account != null)
                tokens[token] = account;
            return token;
        }

        internal static Account ByToken(string token)
        {
            return token != null && tokens.TryGetValue(token, out Account account) ? account : null;
        }

        internal static void Revoke(string token)
        {
            if (token != null)
                tokens.Remove(token);
        }

        internal static User UserOf(Account account)
        {
            return new User { LoginName = account.Login, UserId = account.Id, Email = account.Email, Avatar = string.Empty, Partners = new User.Partner[0] };
        }

        internal static ApiResponseError Error(string error, string description)
        {
            return new ApiResponseError { error = error, error_description = description };
        }

        internal static PaginatedResult<UserSearchResult> Page(List<Account> found, int offset, int limit)
        {
            var result = new PaginatedResult<UserSearchResult> { TotalElement = found.Count };
            for (int i = Math.Max(offset, 0); i < found.Count && (limit < 0 || result.Elements.Count < limit); i++)
                result.Elements.Add(new UserSearchResult { UserId = found[i].Id, LoginName = found[i].Login });
            return result;
        }
    }

    public class SearchByEmailEndpoint
    {
        readonly OAuthGate gate;
        readonly string email;

        public SearchByEmailEndpoint(OAuthGate gate, NetworkParameters parameters, string email, Extras extras)
        {
            this.gate = gate;
            this.email = email;
        }

        public void Execute(Action<PaginatedResult<UserSearchResult>, WebError> onDone)
        {
            bool allowed = gate.HasPublicToken;
            ServiceQueue.Post(() =>
            {
                if (!allowed)
                {
                    onDone(null, AccountServer.Error("invalid_token", "An access token is required."));
                    return;
                }
                var found = new List<AccountServer.Account>();
                AccountServer.Account account = AccountServer.ByEmail(email);
                if (account != null)
                    found.Add(account);
                onDone(AccountServer.Page(found, -1, -1), null);
            });
        }
    }

    public class SearchByLoginEndpoint
    {
        readonly OAuthGate gate;
        readonly string[] logins;
        readonly int offset, limit;

        public SearchByLoginEndpoint(OAuthGate gate, NetworkParameters parameters, string[] logins, Extras extras, int offset, int limit)
        {
            this.gate = gate;
            this.logins = logins;
            this.offset = offset;
            this.limit = limit;
        }

        public void Execute(Action<PaginatedResult<UserSearchResult>, WebError> onDone)
        {
            bool allowed = gate.HasPublicToken;
            ServiceQueue.Post(() =>
            {
                if (!allowed)
                {
                    onDone(null, AccountServer.Error("invalid_token", "An access token is required."));
                    return;
                }
                var found = new List<AccountServer.Account>();
                foreach (string login in logins)
                {
                    AccountServer.Account account = AccountServer.ByLogin(login);
                    if (account != null && !found.Contains(account))
                        found.Add(account);
                }
                onDone(AccountServer.Page(found, offset, limit), null);
            });
        }
    }

    public class UserSignUpEndpoint
    {
        readonly OAuthGate gate;
        readonly string login, password, email;

        public UserSignUpEndpoint(OAuthGate gate, NetworkParameters parameters, string login, string password, string email, bool newsletter)
        {
            this.gate = gate;
            this.login = login;
            this.password = password;
            this.email = email;
        }

        public void Execute(Action<ApiSignUpResponse, WebError> onDone)
        {
            bool allowed = gate.HasPublicToken;
            ServiceQueue.Post(() =>
            {
                if (!allowed)
                {
                    onDone(null, AccountServer.Error("invalid_token", "An access token is required."));
                    return;
                }
                string error = AccountServer.SignUp(login, password, email, out AccountServer.Account account);
                if (error != null)
                    onDone(null, AccountServer.Error("invalid_request", error));
                else
                    onDone(new ApiSignUpResponse { data = new ApiSignUpResponse.Data { login_name = account.Login } }, null);
            });
        }
    }

    public class ResetPasswordEndpoint
    {
        readonly OAuthGate gate;
        readonly int userId;

        public ResetPasswordEndpoint(OAuthGate gate, NetworkParameters parameters, int userId)
        {
            this.gate = gate;
            this.userId = userId;
        }

        public void Execute(Action<WebError> onDone)
        {
            bool allowed = gate.HasPublicToken;
            ServiceQueue.Post(() =>
            {
                AccountServer.Account account = AccountServer.ById(userId);
                if (!allowed || account == null)
                {
                    onDone(AccountServer.Error(allowed ? "not_found" : "invalid_token", allowed ? "Unknown user." : "An access token is required."));
                    return;
                }
                Debug.Log("Account server: password-reset e-mail for user " + account.Id + " to " + account.Email);
                onDone(null);
            });
        }
    }

    public class GetGameDataEndpoint
    {
        readonly string token, gameType;

        public GetGameDataEndpoint(OAuthGate gate, NetworkParameters parameters, string gameType)
        {
            token = gate.privateToken;
            this.gameType = gameType ?? string.Empty;
        }

        public void Execute(Action<Dictionary<string, string>, WebError> onDone)
        {
            ServiceQueue.Post(() =>
            {
                AccountServer.Account account = AccountServer.ByToken(token);
                if (account == null)
                {
                    onDone(null, AccountServer.Error("invalid_token", "Sign-in required."));
                    return;
                }
                account.GameData.TryGetValue(gameType, out Dictionary<string, string> data);
                onDone(new Dictionary<string, string>(data ?? new Dictionary<string, string>()), null);
            });
        }
    }

    public class SetGameDataEndpoint
    {
        readonly string token, gameType;
        readonly Dictionary<string, string> values;

        public SetGameDataEndpoint(OAuthGate gate, NetworkParameters parameters, string gameType, Dictionary<string, string> values)
        {
            token = gate.privateToken;
            this.gameType = gameType ?? string.Empty;
            this.values = new Dictionary<string, string>(values);
        }

        public void Execute(Action<Dictionary<string, string>, WebError> onDone)
        {
            ServiceQueue.Post(() =>
            {
                AccountServer.Account account = AccountServer.ByToken(token);
                if (account == null)
                {
                    onDone(null, AccountServer.Error("invalid_token", "Sign-in required."));
                    return;
                }
                if (!account.GameData.TryGetValue(gameType, out Dictionary<string, string> data))
                    account.GameData[gameType] = data = new Dictionary<string, string>();
                foreach (var pair in values)
                    data[pair.Key] = pair.Value;
                onDone(new Dictionary<string, string>(data), null);
            });
        }
    }
}

namespace RentaBex.IdentityAndLicensing
{
    public class ApiSignUpResponse
    {
        public class Data
        {
            public string login_name;
        }

        public Data data;
    }
}
