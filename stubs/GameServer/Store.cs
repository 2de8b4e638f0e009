// Stands in for the game's server: the in-memory state (users, tokens, codes, stakes) seeded from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServerStub
{
    public class Notification
    {
        public string Id { get; set; }
        public string Message { get; set; }
        public bool Read { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string PlayerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string MobileNo { get; set; }
        public int WalletMoney { get; set; }
        public int XpLevel { get; set; }
        public double XpPoint { get; set; }
        public string Image { get; set; } = "";
        public bool Verified { get; set; }
        public bool Blocked { get; set; }
        public List<Notification> Notifications { get; set; } = new List<Notification>();
        public string Name => FirstName + " " + LastName;
    }

    public class Stake
    {
        public int Amount { get; set; }
    }

    /// <summary>All state of one server; every access holds oLock.</summary>
    public class Store
    {
        public const string SESSION_EXPIRED = "Your session has expired. Please login again.";
        public readonly object oLock = new object();
        public List<User> Users { get; set; } = new List<User>();
        public List<Stake> Stakes { get; set; } = new List<Stake>();
        readonly Dictionary<string, User> dicTokens = new Dictionary<string, User>();
        readonly Dictionary<User, string> dicOtps = new Dictionary<User, string>();
        int iNextNoteId = 1000;

        public static Store Load(string _sPath)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
            return JsonSerializer.Deserialize<Store>(File.ReadAllText(_sPath), options);
        }

        public User FindByEmail(string _sEmail)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Email, _sEmail, StringComparison.OrdinalIgnoreCase));
        }

        public User FindByToken(string _sToken)
        {
            return _sToken != null && dicTokens.TryGetValue(_sToken, out User user) ? user : null;
        }

        /// <summary>A new token for the user; its previous token stops working.</summary>
        public string NewToken(User _user)
        {
            foreach (string sOld in dicTokens.Where(kv => kv.Value == _user).Select(kv => kv.Key).ToList())
            {
                dicTokens.Remove(sOld);
            }
            string sToken = Guid.NewGuid().ToString("N");
            dicTokens[sToken] = _user;
            return sToken;
        }

        /// <summary>A new four-digit code, "mailed" to the console.</summary>
        public void SendOtp(User _user)
        {
            dicOtps[_user] = Random.Shared.Next(1000, 10000).ToString();
            Console.WriteLine("OTP for " + _user.Email + ": " + dicOtps[_user]);
        }

        public bool CheckOtp(User _user, string _sOtp)
        {
            return _user != null && dicOtps.TryGetValue(_user, out string sOtp) && sOtp == _sOtp && dicOtps.Remove(_user);
        }

        public void Notify(User _user, string _sMessage)
        {
            _user.Notifications.Add(new Notification { Id = (iNextNoteId++).ToString(), Message = _sMessage });
        }
    }
}
