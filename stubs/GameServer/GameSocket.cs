// Stands in for the game's server: the game socket. TCP on 127.0.0.1, one JSON object per line (UTF-8),
// one connection = one player; the server sends {"event":"<name>","data":{...}}. Rules:
// - game_request: bad token or stake over the wallet -> game_start_failure. Else join the waiting room of
//   the stake (new one with deadline now+wait if none waits or it holds 5), join_room {wait}, then every
//   active player gets enter_user for every active player, themselves included.
// - Wait over: pending players (rematch not accepted) and those who can't pay the stake any more are taken
//   out. Two or more: game_start, stakes taken, pot = stake x players. One: "No opponent found", room closed.
// - typing / ready go to the others with the sender's user_id; ready keeps a three-digit number.
// - Typing over: no number -> random 100..998; the winning number is drawn from the players' numbers; its
//   holders each get floor(pot*80/100 / winners); game_result to all.
// - Rematch delay later: rematch_request to all; the room waits again with everyone pending; rematch_accept
//   -> rematch_accepted; the first tick 100 ms later seats them (join_room, enter_user among the seated), as a
//   server across a network answers frames later. New joiners of the stake may join too.
// - rematch_decline (answered rematch_declined), leave or a closed connection take the player out; the
//   others get leave {user_id}; an empty room is removed.
// - Store.oLock guards all state; a timer ticks the rooms every 100 ms; writes lock their connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
    public class GameSocket : IDisposable
    {
        class Player
        {
            public TcpClient client;
            public User user;
            public Room room;
            public string sNumber;
            public bool bPending;
            public DateTime dtSeat = DateTime.MaxValue;
        }

        class Room
        {
            public int iStake, iPot, iPhase;   // iPhase: 0 waiting, 1 typing, 2 result shown
            public DateTime dtDeadline;
            public List<Player> listPlayers = new List<Player>();
        }

        public readonly int iPort;
        readonly Store store;
        readonly Settings settings;
        readonly TcpListener listener;
        readonly Timer timer;
        readonly List<Room> listRooms = new List<Room>();
        readonly List<Player> listPlayers = new List<Player>();

        public GameSocket(Store _store, Settings _settings)
        {
            store = _store;
            settings = _settings;
            listener = new TcpListener(IPAddress.Loopback, _settings.iSocketPort);
            listener.Start();
            iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            timer = new Timer(_ => Tick(), null, 100, 100);
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        Player player = new Player { client = await listener.AcceptTcpClientAsync() };
                        player.client.SendTimeout = 5000;
                        _ = Task.Run(() => Serve(player));
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        public void Dispose()
        {
            timer.Dispose();
            listener.Stop();
            lock (store.oLock)
            {
                listPlayers.ForEach(p => p.client.Close());
            }
        }

        async Task Serve(Player _player)
        {
            lock (store.oLock)
            {
                listPlayers.Add(_player);
            }
            try
            {
                StreamReader reader = new StreamReader(_player.client.GetStream(), new UTF8Encoding(false));
                string sLine;
                while ((sLine = await reader.ReadLineAsync()) != null)
                {
                    try
                    {
                        using (JsonDocument doc = JsonDocument.Parse(sLine))
                        {
                            lock (store.oLock)
                            {
                                Handle(_player, doc.RootElement);
                            }
                        }
                    }
                    catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (store.oLock)
            {
                TakeOut(_player);
                listPlayers.Remove(_player);
            }
            _player.client.Close();
        }

        static string Str(JsonElement _msg, string _sName)
        {
            return !_msg.TryGetProperty(_sName, out JsonElement el) ? "" : el.ValueKind == JsonValueKind.String ? el.GetString().Trim() : el.GetRawText();
        }

        static void Send(Player _to, string _sEvent, object _data = null)
        {
            byte[] arrBytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { @event = _sEvent, data = _data ?? new object() }) + "\n");
            lock (_to)
            {
                try
                {
                    _to.client.GetStream().Write(arrBytes);
                }
                catch (Exception)
                {
                    _to.client.Close();
                }
            }
        }

        static void SendOthers(Player _from, string _sEvent)
        {
            _from.room.listPlayers.Where(p => p != _from).ToList().ForEach(p => Send(p, _sEvent, new { user_id = _from.user.Id }));
        }

        void Handle(Player _player, JsonElement _msg)
        {
            Room room = _player.room;
            string sEvent = Str(_msg, "event");
            if (sEvent == "game_request")
            {
                User user = store.FindByToken(Str(_msg, "access_token"));
                int.TryParse(Str(_msg, "amount"), out int iStake);
                string sError = user == null ? Store.SESSION_EXPIRED : iStake <= 0 ? "Invalid amount" : iStake > user.WalletMoney ? "Insufficient coins" : null;
                if (sError != null)
                {
                    Send(_player, "game_start_failure", new { message = sError });
                    return;
                }
                TakeOut(_player);
                _player.user = user;
                _player.bPending = false;
                _player.room = listRooms.FirstOrDefault(r => r.iPhase == 0 && r.iStake == iStake && r.listPlayers.Count < 5);
                if (_player.room == null)
                {
                    _player.room = new Room { iStake = iStake, dtDeadline = DateTime.UtcNow.AddSeconds(settings.fWait) };
                    listRooms.Add(_player.room);
                }
                _player.room.listPlayers.Add(_player);
                Join(_player);
            }
            else if ((sEvent == "typing" || sEvent == "ready") && room != null && room.iPhase == 1)
            {
                string sNumber = Str(_msg, "number");
                if (sEvent == "ready" && sNumber.Length == 3 && sNumber.All(char.IsAsciiDigit))
                {
                    _player.sNumber = sNumber;
                }
                SendOthers(_player, sEvent);
            }
            else if (sEvent == "rematch_accept")
            {
                if (room == null || !_player.bPending)
                {
                    Send(_player, "game_start_failure", new { message = "No rematch is waiting" });
                    return;
                }
                if (_player.user.WalletMoney < room.iStake)
                {
                    TakeOut(_player);
                    Send(_player, "game_start_failure", new { message = "Insufficient coins" });
                    return;
                }
                _player.bPending = false;
                _player.dtSeat = DateTime.UtcNow.AddSeconds(0.1);
                Send(_player, "rematch_accepted");
            }
            else if (sEvent == "rematch_decline" || sEvent == "leave")
            {
                TakeOut(_player);
                if (sEvent == "rematch_decline")
                {
                    Send(_player, "rematch_declined");
                }
            }
        }

        /// <summary>join_room to the player, then enter_user for every active player to every active player.</summary>
        static void Join(Player _player)
        {
            Room room = _player.room;
            Send(_player, "join_room", new { wait = Math.Max(0, Math.Round((room.dtDeadline - DateTime.UtcNow).TotalSeconds, 1)) });
            List<Player> listActive = room.listPlayers.Where(p => !p.bPending && p.dtSeat == DateTime.MaxValue).ToList();
            foreach (Player to in listActive)
            {
                listActive.ForEach(p => Send(to, "enter_user", new { user_id = p.user.Id, name = p.user.Name, image = p.user.Image }));
            }
        }

        void TakeOut(Player _player)
        {
            Room room = _player.room;
            if (room != null)
            {
                SendOthers(_player, "leave");
                room.listPlayers.Remove(_player);
                _player.room = null;
                if (room.listPlayers.Count == 0)
                {
                    listRooms.Remove(room);
                }
            }
        }

        void Tick()
        {
            lock (store.oLock)
            {
                foreach (Player player in listPlayers.Where(p => p.dtSeat <= DateTime.UtcNow).ToList())
                {
                    player.dtSeat = DateTime.MaxValue;
                    if (player.room != null) Join(player);
                }
                foreach (Room room in listRooms.Where(r => DateTime.UtcNow >= r.dtDeadline).ToList())
                {
                    List<Player> listIn = room.listPlayers;
                    if (room.iPhase == 0)
                    {
                        foreach (Player player in listIn.Where(p => p.bPending || p.user.WalletMoney < room.iStake).ToList())
                        {
                            TakeOut(player);
                            if (!player.bPending)
                            {
                                Send(player, "game_start_failure", new { message = "Insufficient coins" });
                            }
                        }
                        if (listIn.Count < 2)
                        {
                            listIn.ForEach(p => { p.room = null; Send(p, "game_start_failure", new { message = "No opponent found" }); });
                            listRooms.Remove(room);
                            continue;
                        }
                        room.iPot = room.iStake * listIn.Count;
                        listIn.ForEach(p => { p.sNumber = null; p.user.WalletMoney -= room.iStake; Send(p, "game_start"); });
                    }
                    else if (room.iPhase == 1)
                    {
                        listIn.Where(p => p.sNumber == null).ToList().ForEach(p => p.sNumber = Random.Shared.Next(100, 999).ToString());
                        string sWinning = listIn[Random.Shared.Next(listIn.Count)].sNumber;
                        int iShare = room.iPot * 80 / 100 / listIn.Count(p => p.sNumber == sWinning);
                        var listResult = listIn.Select(p => new { user_id = p.user.Id, number = p.sNumber, winning_amount = (p.sNumber == sWinning ? iShare : 0).ToString() }).ToList();
                        listIn.Where(p => p.sNumber == sWinning).ToList().ForEach(p => p.user.WalletMoney += iShare);
                        listIn.ForEach(p => Send(p, "game_result", new { winning_number = sWinning, players = listResult }));
                    }
                    else
                    {
                        listIn.ForEach(p => { p.bPending = true; Send(p, "rematch_request", new { message = "Do you want to play again?" }); });
                    }
                    room.iPhase = (room.iPhase + 1) % 3;
                    room.dtDeadline = DateTime.UtcNow.AddSeconds(room.iPhase == 0 ? settings.fWait : room.iPhase == 1 ? settings.fTyping : settings.fRematch);
                }
            }
        }
    }
}
