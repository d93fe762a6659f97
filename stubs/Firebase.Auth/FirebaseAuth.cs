// Stand-in for Firebase.Auth (not served here): signs in local accounts only; no sign-in service is reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public sealed class FirebaseConfig
    {
        public FirebaseConfig(string apiKey)
        {
        }
    }

    public sealed class User
    {
        public string LocalId { get; internal set; }
        public string Email { get; internal set; }
    }

    public class FirebaseAuth
    {
        /// <summary>The signed-in local account; its LocalId is the custom token that signs it in again.</summary>
        public User User { get; internal set; }

        /// <summary>A random token that lasts an hour; nothing outside this stand-in reads it.</summary>
        public string FirebaseToken { get; } = Guid.NewGuid().ToString("N");

        private readonly DateTime created = DateTime.Now;

        public bool IsExpired() => DateTime.Now > created.AddSeconds(3600 - 10);
    }

    public sealed class FirebaseAuthLink : FirebaseAuth
    {
        private readonly FirebaseAuthProvider provider;

        internal FirebaseAuthLink(FirebaseAuthProvider provider, User user)
        {
            this.provider = provider;
            User = user;
        }

        /// <summary>A new token for the same account, refused once the account is gone.</summary>
        public Task<FirebaseAuthLink> GetFreshAuthAsync() => provider.SignInWithCustomTokenAsync(User.LocalId);
    }

    public sealed class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(string reason) : base("Firebase sign-in refused: " + reason)
        {
        }
    }

    /// <summary>
    /// Accounts are made by CreateUserWithEmailAndPasswordAsync and kept in memory, or in the JSON file named by
    /// AccountsFile (from the FIREBASE_AUTH_STANDIN_FILE environment variable, else CLOUD_STANDIN_FOLDER + "/auth/accounts.json").
    /// A custom token is taken as the ID (LocalId) of the local account it signs in.
    /// </summary>
    public sealed class FirebaseAuthProvider
    {
        private sealed class Account
        {
            public string LocalId { get; set; }
            public string Email { get; set; }
            public string Salt { get; set; }
            public string PasswordHash { get; set; }
        }

        private static readonly object Gate = new object();
        private static readonly List<Account> MemoryAccounts = new List<Account>();

        public static string AccountsFile { get; set; } = File();

        private static string File()
        {
            string file = Environment.GetEnvironmentVariable("FIREBASE_AUTH_STANDIN_FILE");
            string shared = Environment.GetEnvironmentVariable("CLOUD_STANDIN_FOLDER");
            return !string.IsNullOrEmpty(file) ? file : string.IsNullOrEmpty(shared) ? null : Path.Combine(shared, "auth", "accounts.json");
        }

        public FirebaseAuthProvider(FirebaseConfig authConfig)
        {
        }

        public Task<FirebaseAuthLink> CreateUserWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password)) throw new FirebaseAuthException("MISSING_EMAIL_OR_PASSWORD");
            lock (Gate)
            {
                var accounts = Load();
                if (accounts.Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase))) throw new FirebaseAuthException("EMAIL_EXISTS");
                string salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
                var account = new Account { LocalId = Guid.NewGuid().ToString("N"), Email = email, Salt = salt, PasswordHash = Hash(salt, password) };
                accounts.Add(account);
                Save(accounts);
                return Link(account);
            }
        });

        public Task<FirebaseAuthLink> SignInWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            lock (Gate)
            {
                var account = Load().FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)) ?? throw new FirebaseAuthException("EMAIL_NOT_FOUND");
                if (!CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(account.PasswordHash), Encoding.UTF8.GetBytes(Hash(account.Salt, password ?? ""))))
                    throw new FirebaseAuthException("INVALID_PASSWORD");
                return Link(account);
            }
        });

        public Task<FirebaseAuthLink> SignInWithCustomTokenAsync(string customToken) => Run(() =>
        {
            lock (Gate) return Link(Load().FirstOrDefault(a => a.LocalId == customToken) ?? throw new FirebaseAuthException("INVALID_CUSTOM_TOKEN"));
        });

        /// <summary>A refusal comes back as a faulted task, as from a sign-in service.</summary>
        private static Task<FirebaseAuthLink> Run(Func<FirebaseAuthLink> signIn)
        {
            try { return Task.FromResult(signIn()); }
            catch (Exception exception) { return Task.FromException<FirebaseAuthLink>(exception); }
        }

        private FirebaseAuthLink Link(Account account) => new FirebaseAuthLink(this, new User { LocalId = account.LocalId, Email = account.Email });

        private static string Hash(string salt, string password) =>
            Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));

        private static List<Account> Load() =>
            AccountsFile == null ? MemoryAccounts
            : System.IO.File.Exists(AccountsFile) ? JsonSerializer.Deserialize<List<Account>>(System.IO.File.ReadAllText(AccountsFile)) : new List<Account>();

        private static void Save(List<Account> accounts)
        {
            if (AccountsFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(AccountsFile)));
            System.IO.File.WriteAllText(AccountsFile, JsonSerializer.Serialize(accounts));
        }
    }
}
