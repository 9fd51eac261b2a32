// Stand-in for the web API server: its store of accounts, tokens, players and announcements, in memory and optionally in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Hope.Common.Protocol;
using Newtonsoft.Json;

namespace Hope.Stubs.ApiServer
{
    public class Account {
        public int Id;
        public string Username;
        public string Mobile;
        public string DeviceId;
        public string PasswordSalt;
        public string PasswordHash;
        /// <summary>禁用 answers every sign-in with ban_user.</summary>
        public PlayerStatus Status;
        public bool GameManager;
        public bool GameTester;
        public int NameChangedAmount;
        public DateTime CreatedAt;

        [JsonIgnore]
        public bool HasPassword => PasswordHash != null;
    }

    public class Token {
        public string AccessToken;
        public string RefreshToken;
        public int UserId;
        public DateTime ExpiresAt;
    }

    /// <summary>Every member locks the store; Save writes it to FileName when one was given.</summary>
    public class Store {
        public static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(30);
        static readonly TimeSpan SmsLifetime = TimeSpan.FromMinutes(5);

        public int NextUserId = 1;
        public int NextPlayerId = 1;
        public List<Account> Accounts = new List<Account>();
        public List<Token> Tokens = new List<Token>();
        public List<GamePlayerObject> Players = new List<GamePlayerObject>();
        public List<AnnouncementObject> Announcements = new List<AnnouncementObject>();

        [JsonIgnore]
        public string FileName;
        readonly Dictionary<string, (string Code, DateTime ExpiresAt)> smsCodes = new Dictionary<string, (string, DateTime)>();

        /// <summary>Reads the file when it exists; a store with no announcement gets a welcome one.</summary>
        public static Store Load(string fileName) {
            var store = fileName != null && File.Exists(fileName)
                ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(fileName))
                : new Store();
            store.FileName = fileName;
            if (store.Announcements.Count == 0) {
                store.Announcements.Add(new AnnouncementObject { title = "公告", content = "欢迎来到本地服务器。" });
            }
            return store;
        }

        public void Save() {
            lock (this) {
                if (FileName != null) File.WriteAllText(FileName, JsonConvert.SerializeObject(this, Formatting.Indented));
            }
        }

        /// <summary>A null username becomes prefix + id.</summary>
        public Account CreateAccount(string username, string prefix, string mobile = null, string deviceId = null) {
            lock (this) {
                var account = new Account {
                    Id = NextUserId++, Username = username, Mobile = mobile, DeviceId = deviceId, CreatedAt = DateTime.Now,
                };
                account.Username ??= prefix + account.Id;
                Accounts.Add(account);
                Save();
                return account;
            }
        }

        public Account Find(Func<Account, bool> match) {
            lock (this) return Accounts.FirstOrDefault(match);
        }

        public void SetPassword(Account account, string password) {
            lock (this) {
                account.PasswordSalt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                account.PasswordHash = Hash(password, account.PasswordSalt);
                Save();
            }
        }

        public bool CheckPassword(Account account, string password) {
            lock (this) return account.HasPassword && Hash(password ?? "", account.PasswordSalt) == account.PasswordHash;
        }

        static string Hash(string password, string salt) =>
            Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromHexString(salt), 10000, HashAlgorithmName.SHA256, 32));

        public Token IssueToken(Account account) {
            lock (this) {
                var token = new Token {
                    AccessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)),
                    RefreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)),
                    UserId = account.Id, ExpiresAt = DateTime.UtcNow + TokenLifetime,
                };
                Tokens.RemoveAll(t => t.ExpiresAt < DateTime.UtcNow);
                Tokens.Add(token);
                Save();
                return token;
            }
        }

        /// <summary>The account behind an unexpired access token, or null.</summary>
        public Account AccountOfToken(string accessToken) {
            lock (this) {
                var token = Tokens.FirstOrDefault(t => t.AccessToken == accessToken && t.ExpiresAt > DateTime.UtcNow);
                return token == null ? null : Accounts.FirstOrDefault(a => a.Id == token.UserId);
            }
        }

        /// <summary>A new six-digit code for the number; it replaces the previous one.</summary>
        public string NewSmsCode(string mobile) {
            lock (this) {
                var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                smsCodes[mobile] = (code, DateTime.UtcNow + SmsLifetime);
                return code;
            }
        }

        /// <summary>True when the code is the number's last one and unexpired; it can be used once.</summary>
        public bool UseSmsCode(string mobile, string code) {
            lock (this) {
                if (!smsCodes.TryGetValue(mobile, out var sent) || sent.Code != code || sent.ExpiresAt < DateTime.UtcNow) return false;
                smsCodes.Remove(mobile);
                return true;
            }
        }

        /// <summary>Adds a character to its user_id's account; gives it an id and its times. Null when no such account.</summary>
        public GamePlayerObject AddPlayer(GamePlayerObject player) {
            lock (this) {
                if (Accounts.All(a => a.Id != player.user_id)) return null;
                player.id = NextPlayerId++;
                player.created_at = player.updated_at = DateTime.Now;
                Players.Add(player);
                Save();
                return player;
            }
        }

        public List<GamePlayerObject> PlayersOf(int userId) {
            lock (this) return Players.Where(p => p.user_id == userId).ToList();
        }

        public void AddAnnouncement(string title, string content) {
            lock (this) {
                Announcements.Add(new AnnouncementObject { title = title, content = content });
                Save();
            }
        }

        public AnnouncementObject LatestAnnouncement() {
            lock (this) return Announcements.LastOrDefault();
        }
    }
}
