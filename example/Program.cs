using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The game's start. It does the Unity player's part: builds the scenes, runs frames in real time and
/// takes a player's commands from standard input, one a line, until the input ends or the game quits.
/// Options: --server URL (the server's address, default http://localhost:5080/) and --socket HOST:PORT
/// (the game socket's, default localhost:5081).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string sServer = Configuration.Instance.sServerUrl, sSocket = Configuration.Instance.sSocketHost + ":" + Configuration.Instance.iSocketPort;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") sServer = args[i + 1];
            else if (args[i] == "--socket") sSocket = args[i + 1];
        }
        int iColon = sSocket.LastIndexOf(':');
        Player.Start(sServer, sSocket.Substring(0, iColon), int.Parse(sSocket.Substring(iColon + 1)));
        BlockingCollection<string> queueLines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string sLine;
            while ((sLine = Console.ReadLine()) != null) queueLines.Add(sLine);
            queueLines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!EngineHost.bQuit && !queueLines.IsCompleted)
        {
            if (queueLines.TryTake(out string sCommand))
            {
                Console.Write(Player.Do(sCommand));
            }
            else
            {
                Player.Frame();
            }
        }
        return 0;
    }
}
