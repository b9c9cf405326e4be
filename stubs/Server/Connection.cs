// Stand-in for the game server: the TCP listener on 127.0.0.1 and one connection per client. Frames both
// ways are [int32 length, big-endian][zlib of UTF-8 compact JSON]; the JSON is the client's event envelope
// (CEventDTO). The server speaks first (Connect), and pushes NeedHeartbeat now and then to signed-in clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public partial class GameServer
    {
        public const string EVENT_DTO = "com.obvovan.catapult.entity.event.EventDTO";
        public static int HeartbeatMS = 20000;

        readonly object m_sync = new object();
        readonly List<Connection> m_connections = new List<Connection>();
        TcpListener m_listener;
        Timer m_heartbeat;

        public GameServer(int port = 8082) { Port = port; }

        /// <summary>The port listened on (the one bound, when 0 was asked for).</summary>
        public int Port { get; private set; }

        public void Start()
        {
            LoadData();
            m_listener = new TcpListener(IPAddress.Loopback, Port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(_accept) { IsBackground = true, Name = "StandInServer accept" }.Start();
            m_heartbeat = new Timer(_ => Push("NeedHeartbeat"), null, HeartbeatMS, HeartbeatMS);
        }

        public void Stop()
        {
            if (m_heartbeat != null) m_heartbeat.Dispose();
            if (m_listener != null) m_listener.Stop();
            lock (m_sync) foreach (Connection c in m_connections.ToList()) c.Close();
        }

        /// <summary>Pushes an event to every signed-in client (e.g. "Maintenance").</summary>
        public void Push(string eventName, JToken attachment = null)
        {
            lock (m_sync) foreach (Connection c in m_connections.Where(c => c.Acc != null).ToList()) c.Send(eventName, attachment);
        }

        void _accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Connection c = new Connection(this, client);
                lock (m_sync) m_connections.Add(c);
                new Thread(c.Run) { IsBackground = true, Name = "StandInServer connection" }.Start();
            }
        }

        internal void OnEvent(Connection c, JObject dto)
        {
            lock (m_sync)
            {
                try { Handle(c, dto); }
                catch (Exception e)
                {
                    Console.WriteLine("[StandInServer] Error handling " + dto["event"] + ": " + e);
                    c.Fail(dto, ERR_GENERIC, e.Message);
                }
            }
        }

        internal void OnClosed(Connection c)
        {
            lock (m_sync)
            {
                m_connections.Remove(c);
                if (c.Acc != null && c.Acc.Conn == c) Disconnected(c.Acc);
            }
        }
    }

    public class Connection
    {
        readonly GameServer m_server;
        readonly TcpClient m_client;
        readonly NetworkStream m_stream;
        readonly object m_sendLock = new object();
        public Account Acc;

        public Connection(GameServer server, TcpClient client)
        {
            m_server = server;
            m_client = client;
            m_client.NoDelay = true;
            m_stream = client.GetStream();
        }

        public void Run()
        {
            Send("Connect", new JObject { ["class"] = "com.obvovan.catapult.server.dtos.ServerEnvironmentDTO", ["currentTimeMs"] = GameServer.NowMS() });
            try
            {
                byte[] lenBytes = new byte[4];
                while (true)
                {
                    m_stream.ReadExactly(lenBytes, 0, 4);
                    int len = (lenBytes[0] << 24) | (lenBytes[1] << 16) | (lenBytes[2] << 8) | lenBytes[3];
                    byte[] payload = new byte[len];
                    m_stream.ReadExactly(payload, 0, len);
                    using (ZLibStream z = new ZLibStream(new MemoryStream(payload), CompressionMode.Decompress))
                    using (StreamReader r = new StreamReader(z, Encoding.UTF8))
                    {
                        JObject dto;
                        using (JsonTextReader jr = new JsonTextReader(r) { DateParseHandling = DateParseHandling.None })
                            dto = JObject.Load(jr);
                        m_server.OnEvent(this, dto);
                    }
                }
            }
            catch (Exception) { }
            Close();
            m_server.OnClosed(this);
        }

        public void Send(string eventName, JToken attachment, bool success = true, string origin = null, string requestUID = null)
        {
            JObject dto = new JObject
            {
                ["success"] = success, ["event"] = eventName, ["origin"] = origin, ["attachment"] = attachment,
                ["timestamp"] = GameServer.NowMS(), ["requestUID"] = requestUID, ["method"] = null, ["class"] = GameServer.EVENT_DTO,
            };
            if (eventName != "NeedHeartbeat") Console.WriteLine("[StandInServer] -> " + (Acc != null ? Acc.Key : "?") + " " + eventName + (success ? "" : " (failed)"));
            MemoryStream ms = new MemoryStream();
            using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
            {
                byte[] json = Encoding.UTF8.GetBytes(dto.ToString(Formatting.None));
                z.Write(json, 0, json.Length);
            }
            byte[] payload = ms.ToArray();
            byte[] frame = new byte[4 + payload.Length];
            frame[0] = (byte)(payload.Length >> 24); frame[1] = (byte)(payload.Length >> 16); frame[2] = (byte)(payload.Length >> 8); frame[3] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            lock (m_sendLock)
            {
                try { m_stream.Write(frame, 0, frame.Length); }
                catch (Exception) { }
            }
        }

        /// <summary>Answers a request under its own event name.</summary>
        public void Reply(JObject request, JToken attachment) { Send((string)request["event"], attachment, true, null, (string)request["requestUID"]); }

        public void Fail(JObject request, int type, string message, JToken data = null)
        {
            JObject error = new JObject { ["class"] = "com.obvovan.catapult.entity.Error", ["type"] = type, ["message"] = message, ["data"] = data };
            Send((string)request["event"], error, false, null, (string)request["requestUID"]);
        }

        public void Close()
        {
            try { m_client.Close(); } catch (Exception) { }
        }
    }
}
