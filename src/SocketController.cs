/*
 * Connects to the configured host and port in Start and reports success or failure through the
 * Server component. A background thread then reads newline-terminated lines into a concurrent
 * queue. Update drains that queue on the main thread, parses each line with SimpleJSON and calls
 * the Server event named by its "event" field, passing the "data" node as JSON text. The public
 * request methods hand Send a flat list of keys and values, which it writes as one JSON line. A
 * failed write fires the failure callback the caller supplied. The queue is the only state the two
 * threads share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The game socket: one JSON message a line. Messages are read on a background thread, queued, and
/// fired as the Server component's events in Update, on the main thread. A send that fails fires
/// that action's failure event.
/// </summary>
[RequireComponent(typeof(Server))]
public class SocketController : MonoBehaviour
{
    /// <summary>
    /// Set by every Awake with no duplicate check, so the last instance to wake is the one reached.
    /// </summary>
    public static SocketController Instance;
    Server server;
    TcpClient client;
    StreamWriter writer;
    /// <summary>
    /// Filled by the reader thread and emptied by Update; the concurrent queue lets both threads
    /// use it without a lock.
    /// </summary>
    ConcurrentQueue<string> queueMessages = new ConcurrentQueue<string>();

    void Awake()
    {
        Instance = this;
        server = GetComponent<Server>();
    }

    void Start()
    {
        try
        {
            // This TcpClient constructor connects synchronously, so Start blocks until the
            // connection is made or a SocketException is thrown.
            client = new TcpClient(Configuration.Instance.sSocketHost, Configuration.Instance.iSocketPort);
            // UTF8Encoding(false) writes no byte-order mark. AutoFlush sends each WriteLine at
            // once, and NewLine "\n" ends every message with a single line feed, keeping one
            // message per line.
            writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(client.GetStream());
            // A background thread does not keep the process alive while it sits blocked in
            // ReadLine.
            new Thread(() => Read(reader)) { IsBackground = true }.Start();
        }
        catch (SocketException e)
        {
            Debug.Log("Game socket: " + e.Message);
            server.FireOnConnectionFailure();
            return;
        }
        // Reached only when the connection was made. After a failed attempt writer stays null, so
        // every later Send takes the failure path.
        server.FireOnConnectionSuccess();
    }

    void Read(StreamReader _reader)
    {
        try
        {
            string sLine;
            // ReadLine returns null once the remote end closes the stream, which ends the thread.
            // Lines are queued unparsed and parsed later on the main thread.
            while ((sLine = _reader.ReadLine()) != null)
            {
                queueMessages.Enqueue(sLine);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
    }

    void Update()
    {
        string sLine;
        // Handles every message that arrived since the last frame, in arrival order.
        while (queueMessages.TryDequeue(out sLine))
        {
            JSONNode node = JSON.Parse(sLine);
            // ToString gives the data node back as JSON text. Handlers that take no argument
            // simply never receive it.
            string sData = node["data"].ToString();
            // An event name that matches no case is dropped without any notice.
            switch (node["event"].Value)
            {
                case "join_room": server.FireOnJoinRoomSuccess(sData); break;
                case "enter_user": server.FireOnEnterUserSuccess(sData); break;
                case "game_start": server.FireOnGameStartSuccess(); break;
                case "game_start_failure": server.FireOnGameStartFailure(sData); break;
                case "typing": server.FireOnTypingSuccess(sData); break;
                case "ready": server.FireOnReadySuccess(sData); break;
                case "leave": server.FireLeaveSuccess(sData); break;
                case "game_result": server.FireGameResultSuccess(sData); break;
                case "rematch_request": server.FireRematchRequestSuccess(sData); break;
                case "rematch_accepted": server.FireRematchAcceptedSuccess(); break;
                case "rematch_declined": server.FireRematchDeclineSuccess(); break;
            }
        }
    }

    /// <summary>
    /// The connection closes with the scene.
    /// </summary>
    void OnDisable()
    {
        // client is still null when the constructor threw, and then there is nothing to close.
        if (client != null)
        {
            client.Close();
        }
    }

    public void GameRequest()
    {
        // The token and stake are read from Database at call time. A failed write is reported
        // through FireOnJoinRoomFailure.
        Send(server.FireOnJoinRoomFailure, "event", "game_request", "access_token", Database.Instance.GetString(Database.Key.ACCESS_TOKEN), "amount", Database.Instance.GetString(Database.Key.AMOUNT));
    }

    public void Typing()
    {
        Send(server.FireOnTypingFailure, "event", "typing");
    }

    public void Ready(string _number)
    {
        Send(server.FireOnReadyFailure, "event", "ready", "number", _number);
    }

    public void Leave()
    {
        Send(server.FireLeaveFailure, "event", "leave");
    }

    public void AcceptRematch()
    {
        Send(server.FireRematchAcceptedFailure, "event", "rematch_accept");
    }

    public void DeclineRematch()
    {
        Send(server.FireRematchDeclineFailure, "event", "rematch_decline");
    }

    /// <summary>
    /// _keyValues alternates key and value, and its count must be even. For example, ("event",
    /// "ready", "number", "123") becomes {"event":"ready","number":"123"}. A repeated key keeps its
    /// last value.
    /// </summary>
    void Send(Action _onFailure, params string[] _keyValues)
    {
        Dictionary<string, string> dictMessage = new Dictionary<string, string>();
        for (int i = 0; i < _keyValues.Length; i += 2)
        {
            dictMessage[_keyValues[i]] = _keyValues[i + 1];
        }
        try
        {
            // writer is null when Start could not connect. Throwing IOException here sends that
            // case down the same failure path as a broken write.
            if (writer == null)
            {
                throw new IOException("not connected");
            }
            writer.WriteLine(JsonSerializer.Serialize(dictMessage));
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
            Debug.Log("Game socket: " + e.Message);
            _onFailure();
        }
    }
}
