using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GameServerStub;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the server stand-in on free ports and the game against it, as the README's two commands do,
/// and plays it through the example's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameServerHost server;

    /// <summary>
    /// The server is started and stopped off the game's main-thread context, which only frames pump.
    /// </summary>
    protected void StartGame(params string[] arrServerArgs)
    {
        SynchronizationContext.SetSynchronizationContext(null);
        server = GameServer.Start(new[] { "--http-port", "0", "--socket-port", "0" }.Concat(arrServerArgs).ToArray());
        Restart();
    }

    /// <summary>
    /// Starts the game afresh against the same server.
    /// </summary>
    protected void Restart()
    {
        Player.Start("http://localhost:" + server.HttpPort + "/", "localhost", server.SocketPort);
    }

    public void Dispose()
    {
        SynchronizationContext.SetSynchronizationContext(null);
        EngineHost.bReachable = true;
        server?.Dispose();
    }

    protected static string Do(params string[] arrCommands)
    {
        return string.Concat(arrCommands.Select(Player.Do));
    }

    protected static string Show()
    {
        return Player.Do("show");
    }

    /// <summary>
    /// Runs frames until the screen shows the text, and returns the screen.
    /// </summary>
    protected static string WaitFor(string sText, double fSeconds = 5)
    {
        return WaitUntil(s => s.Contains(sText), fSeconds);
    }

    /// <summary>
    /// Runs frames until the screen passes the check, and returns the screen.
    /// </summary>
    protected static string WaitUntil(Func<string, bool> Done, double fSeconds = 5)
    {
        DateTime dtEnd = DateTime.UtcNow.AddSeconds(fSeconds);
        string sScreen = Show();
        while (!Done(sScreen) && DateTime.UtcNow < dtEnd)
        {
            Player.Frame();
            sScreen = Show();
        }
        Assert.True(Done(sScreen), sScreen);
        return sScreen;
    }

    protected static string Alert(string sText, double fSeconds = 5)
    {
        return WaitFor("AlertText  \"" + sText + "\"", fSeconds);
    }

    /// <summary>
    /// Clicks a panel's close button: the panel stays while its closing clip plays, then goes.
    /// </summary>
    protected static void CloseAfterItsClip(string sClick, string sPanel)
    {
        Do(sClick);
        Assert.Contains(sPanel, Show());
        Do("wait 0.6");
        Assert.DoesNotContain(sPanel, Show());
    }

    /// <summary>
    /// Runs the steps with the console captured, where the server stand-in writes, and returns what it got.
    /// </summary>
    protected static string ConsoleOutputOf(Action steps)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            steps();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// A port that refuses connections.
    /// </summary>
    protected static int ClosedPort()
    {
        TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int iPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return iPort;
    }

    /// <summary>
    /// Opens the stake panel from the hub and waits for the server's stakes.
    /// </summary>
    protected static string OpenStakes()
    {
        Do("click GameSelectionPanel OnclickThreeDigitGold");
        WaitFor("Amount3  \"100\"");
        return Settle();
    }

    /// <summary>
    /// Signs in with a seeded login typed by the Space or S key, and waits for the hub.
    /// </summary>
    protected string SignIn(string sKey = "Space")
    {
        WaitFor("LoginScreen");
        Do("key " + sKey, "click LoginScreen NormalLogin");
        WaitFor("LEVEL");
        return Settle();
    }

    /// <summary>
    /// Runs frames until no page switch or request is under way, and returns the screen.
    /// </summary>
    protected static string Settle()
    {
        Do("wait 0.5");
        string sScreen = Show();
        for (int i = 0; i < 300 && sScreen.Contains("LoadingPanel"); i++)
        {
            Player.Frame();
            sScreen = Show();
        }
        return sScreen;
    }

    /// <summary>
    /// Signs in and chooses the second stake (20), which player two joins over the socket.
    /// </summary>
    protected SocketPlayer SignInAgainstPlayerTwo()
    {
        SignIn();
        OpenStakes();
        SocketPlayer two = new SocketPlayer(server, "player.two@mail.example");
        Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 1");
        two.Join("20");
        return two;
    }

    protected GameServerStub.User UserOf(string sEmail)
    {
        return server.Store.Users.First(u => u.Email == sEmail);
    }

    /// <summary>
    /// A second player that the test plays through the game socket itself.
    /// </summary>
    protected class SocketPlayer : IDisposable
    {
        TcpClient client;
        StreamReader reader;
        StreamWriter writer;
        public string sToken, sUserId;

        public SocketPlayer(GameServerHost _server, string sEmail)
        {
            HttpClient http = new HttpClient();
            string sAnswer = http.PostAsync("http://localhost:" + _server.HttpPort + "/api/login", new FormUrlEncodedContent(new Dictionary<string, string> { { "email", sEmail }, { "password", "PASSWORD_PLACEHOLDER" } })).Result.Content.ReadAsStringAsync().Result;
            JsonElement result = JsonDocument.Parse(sAnswer).RootElement.GetProperty("result");
            sToken = result.GetProperty("access_token").GetString();
            sUserId = result.GetProperty("id").GetString();
            client = new TcpClient("localhost", _server.SocketPort);
            reader = new StreamReader(client.GetStream());
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
        }

        public void Join(string sAmount)
        {
            Send("game_request", "access_token", sToken, "amount", sAmount);
        }

        public void Send(string sEvent, params string[] arrKeyValues)
        {
            Dictionary<string, string> dict = new Dictionary<string, string> { { "event", sEvent } };
            for (int i = 0; i < arrKeyValues.Length; i += 2) dict[arrKeyValues[i]] = arrKeyValues[i + 1];
            writer.WriteLine(JsonSerializer.Serialize(dict));
        }

        /// <summary>
        /// Reads messages, running the game's frames meanwhile, until one of this event comes.
        /// </summary>
        public JsonElement Expect(string sEvent, double fSeconds = 10)
        {
            Task<string> line = null;
            DateTime dtEnd = DateTime.UtcNow.AddSeconds(fSeconds);
            while (DateTime.UtcNow < dtEnd)
            {
                line = line ?? reader.ReadLineAsync();
                Player.Frame();
                if (!line.IsCompleted) continue;
                JsonElement message = JsonDocument.Parse(line.Result).RootElement;
                line = null;
                if (message.GetProperty("event").GetString() == sEvent) return message.GetProperty("data");
            }
            throw new TimeoutException("No " + sEvent);
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
