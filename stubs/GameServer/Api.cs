// Stands in for the game's server: the HTTP API. POST /api/<name> with form fields, answered with
// {"status":"<string>","message":"...","result":...}; the token comes in the "access_token" header.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServerStub
{
    public static class Api
    {
        static readonly byte[] arrDummyPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAATElEQVR42u3PMQ0AAAwDoPrXVlGVsHsJOCB9LgICAgICAgICAgIC" +
            "AgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgIClwFFIkI7EKRuHwAAAABJRU5ErkJggg==");

        public static void Map(WebApplication _app, Store _store, string _sVersion)
        {
            _app.MapGet("/images/dummy.png", () => Results.Bytes(arrDummyPng, "image/png"));
            _app.MapPost("/api/{name}", async (HttpContext _ctx, string name) =>
            {
                IFormCollection form = _ctx.Request.HasFormContentType ? await _ctx.Request.ReadFormAsync() : FormCollection.Empty;
                lock (_store.oLock)
                {
                    User user = _store.FindByToken(_ctx.Request.Headers["access_token"].ToString());
                    return Results.Json(Handle(_store, _sVersion, name, sKey => form[sKey].ToString().Trim(), user));
                }
            });
        }

        static object Answer(string _sStatus, string _sMessage, object _result = null)
        {
            return new { status = _sStatus, message = _sMessage, result = _result ?? new object() };
        }

        static object SignIn(Store _store, User _user)
        {
            return Answer("1", "Login successful", new
            {
                access_token = _store.NewToken(_user), email = _user.Email, player_id = _user.PlayerId, wallet_money = _user.WalletMoney, name = _user.Name,
                mobile_no = _user.MobileNo, xp_level = _user.XpLevel, xp_point = _user.XpPoint, id = _user.Id, image = _user.Image
            });
        }

        static object Ranker(User _user)
        {
            return new { image = _user.Image, wallet_money = _user.WalletMoney, first_name = _user.FirstName, last_name = _user.LastName };
        }

        static object Handle(Store _store, string _sVersion, string _sName, Func<string, string> Field, User _user)
        {
            User userMail = _store.FindByEmail(Field("email"));
            int.TryParse(Field("amount"), out int iAmount);
            switch (_sName)
            {
                case "login":
                    if (userMail == null || userMail.Password != Field("password"))
                    {
                        return Answer("0", "Invalid email or password");
                    }
                    if (userMail.Blocked)
                    {
                        return Answer("12", "Your account has been blocked");
                    }
                    if (!userMail.Verified)
                    {
                        _store.SendOtp(userMail);
                        return Answer("6", "Please verify your email with the OTP we sent", new { email = userMail.Email });
                    }
                    return SignIn(_store, userMail);
                case "otp_verification":
                    if (!_store.CheckOtp(userMail, Field("otp")))
                    {
                        return Answer("0", "Invalid OTP");
                    }
                    userMail.Verified = true;
                    return SignIn(_store, userMail);
            }
            if (_user == null)
            {
                return Answer("11", Store.SESSION_EXPIRED);
            }
            switch (_sName)
            {
                case "current_balance":
                    return Answer("1", "Success", new
                    {
                        wallet_money = _user.WalletMoney, xp_level = _user.XpLevel, xp_point = _user.XpPoint, version = _sVersion,
                        unread_notification = _user.Notifications.Count(n => !n.Read)
                    });
                case "amount_list":
                    return Answer("1", "Success", _store.Stakes.Select(s => new { amount = s.Amount }).ToList());
                case "notification_list":
                    object listNotes = _user.Notifications.Select(n => new { id = n.Id, message = n.Message }).ToList();
                    _user.Notifications.ForEach(n => n.Read = true);
                    return Answer("1", "Success", listNotes);
                case "leaderboard":
                    return Answer("1", "Success", new { userArr = Ranker(_user), rankerArr = _store.Users.OrderByDescending(u => u.WalletMoney).Select(Ranker).ToList() });
                case "send_gift":
                    User userTo = _store.Users.FirstOrDefault(u => string.Equals(u.PlayerId, Field("player_id"), StringComparison.OrdinalIgnoreCase));
                    if (Field("player_id") == "" || Field("amount") == "")
                    {
                        return Answer("3", "Please fill all the fields");
                    }
                    string sError = iAmount <= 0 ? "Please enter a valid amount" : userTo == null ? "Player not found" : userTo == _user ? "Cant send gift to yourself"
                        : iAmount > _user.WalletMoney ? "Insufficient coins" : null;
                    if (sError != null)
                    {
                        return Answer("0", sError);
                    }
                    _user.WalletMoney -= iAmount;
                    userTo.WalletMoney += iAmount;
                    _store.Notify(userTo, "You received " + iAmount + " coins from " + _user.Name);
                    return Answer("1", "Gift sent successfully");
                case "redeem":
                    if (Field("amount") == "" || Field("mobile_no") == "" || Field("mobile_banking") == "")
                    {
                        return Answer("3", "Please fill all the fields");
                    }
                    if (iAmount <= 0 || iAmount > _user.WalletMoney)
                    {
                        return Answer("0", iAmount <= 0 ? "Please enter a valid amount" : "Insufficient coins");
                    }
                    _user.WalletMoney -= iAmount;
                    Console.WriteLine("Redeem: " + _user.Email + " " + iAmount + " coins to " + Field("mobile_banking") + " " + Field("mobile_no"));
                    return Answer("1", "Redeem request sent successfully");
            }
            return Answer("0", "Unknown API " + _sName);
        }
    }
}
