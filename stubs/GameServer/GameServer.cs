// Stands in for the game's server: start-up, settings and the in-process entry used by tests.
// dotnet run --project stubs/GameServer -- [--http-port 5080] [--socket-port 5081] [--wait 10]
//     [--typing 15] [--rematch 8] [--version 1.0] [--data path/to/data.json]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServerStub
{
    public class Settings
    {
        public int iHttpPort = 5080, iSocketPort = 5081;
        public double fWait = 10, fTyping = 15, fRematch = 8;
        public string sVersion = "1.0", sDataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
    }

    /// <summary>A running server with its real ports; Dispose stops it.</summary>
    public sealed class GameServerHost : IDisposable
    {
        public int HttpPort { get; internal set; }
        public int SocketPort { get; internal set; }
        public Store Store { get; internal set; }
        internal WebApplication app;
        internal GameSocket socket;

        public void Dispose()
        {
            socket?.Dispose();
            app?.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app)?.Dispose();
        }
    }

    public static class GameServer
    {
        /// <summary>Starts a fresh server from command-line options; port 0 picks a free port.</summary>
        public static GameServerHost Start(string[] _args)
        {
            Settings settings = new Settings();
            for (int i = 0; _args != null && i + 1 < _args.Length; i += 2)
            {
                string sValue = _args[i + 1];
                double fValue = double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double f) ? f : 0;
                switch (_args[i])
                {
                    case "--http-port": settings.iHttpPort = (int)fValue; break;
                    case "--socket-port": settings.iSocketPort = (int)fValue; break;
                    case "--wait": settings.fWait = fValue; break;
                    case "--typing": settings.fTyping = fValue; break;
                    case "--rematch": settings.fRematch = fValue; break;
                    case "--version": settings.sVersion = sValue; break;
                    case "--data": settings.sDataPath = sValue; break;
                    default: throw new ArgumentException("Unknown option " + _args[i]);
                }
            }
            GameServerHost host = new GameServerHost { Store = Store.Load(settings.sDataPath) };
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, settings.iHttpPort));
            host.app = builder.Build();
            Api.Map(host.app, host.Store, settings.sVersion);
            host.app.StartAsync().GetAwaiter().GetResult();
            host.HttpPort = new Uri(host.app.Urls.First()).Port;
            host.socket = new GameSocket(host.Store, settings);
            host.SocketPort = host.socket.iPort;
            return host;
        }

        public static void Main(string[] _args)
        {
            using (GameServerHost host = Start(_args))
            {
                Console.WriteLine("HTTP API on http://localhost:" + host.HttpPort + "/api/");
                Console.WriteLine("Game socket on localhost:" + host.SocketPort);
                host.app.WaitForShutdown();
            }
        }
    }
}
