// Stand-in for the game's server: UDP on port 2333 of a loopback address. It does the login with
// the RSA private key, keeps a gid per machine id and a token per login, spawns characters,
// relays frames and chat, and prints every packet it receives. Each stdin line
// `KIND [SUB] PAYLOAD` is sent to every client, so a person can play the server's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MyCode;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;
using UnityEngine;

namespace GameServer
{
    public class Server : IDisposable
    {
        public const int Port = 2333;
        static readonly byte[] Version = { 0, 0, 0, 1 };
        const byte ControlBit = 0x40;

        class Client
        {
            public IPEndPoint ep;
            public byte salt;
            public byte[] serverBytes, key;
            public uint gid, token;
            public bool online;
        }

        readonly UdpClient udp;
        readonly string redirect;
        readonly TextWriter output;
        readonly AsymmetricKeyParameter privateKey;
        readonly Dictionary<IPEndPoint, Client> clients = new Dictionary<IPEndPoint, Client>();
        readonly Dictionary<string, uint> gidByMachine = new Dictionary<string, uint>();
        readonly Dictionary<uint, PlayerUpdate> characters = new Dictionary<uint, PlayerUpdate>();
        readonly DateTime started = DateTime.UtcNow;
        /// <summary>Each packet a client sent after login: gid, kind, sub (or -1) and its JSON or text.</summary>
        public readonly List<(uint gid, int kind, int sub, string text)> Received = new List<(uint, int, int, string)>();

        public Server(IPAddress address, string redirectTo = null, TextWriter log = null)
        {
            redirect = redirectTo;
            output = log ?? Console.Out;
            privateKey = ((AsymmetricCipherKeyPair)new PemReader(new StringReader(ServerKey.Pem)).ReadObject()).Private;
            udp = new UdpClient(new IPEndPoint(address, Port));
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
            Print("listening on " + address + ":" + Port + (redirect != null ? ", redirecting logins to " + redirect : ""));
        }

        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            int r = Array.IndexOf(args, "--redirect");
            var address = IPAddress.Parse(args.Where((a, i) => !a.StartsWith("--") && (r < 0 || i != r + 1)).FirstOrDefault() ?? "127.0.0.1");
            using (var server = new Server(address, r >= 0 ? args[r + 1] : null))
            {
                string line;
                while ((line = Console.ReadLine()) != null) server.Command(line);
            }
        }

        void Print(string line)
        {
            lock (output) output.WriteLine(line);
        }

        void ReceiveLoop()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] p;
                try { p = udp.Receive(ref from); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { continue; }
                try
                {
                    lock (clients) Handle(p, from);
                }
                catch (Exception e)
                {
                    Print("bad packet from " + from + ": " + e.Message);
                }
            }
        }

        void Handle(byte[] p, IPEndPoint from)
        {
            if (!clients.TryGetValue(from, out Client c)) clients[from] = c = new Client { ep = from };
            switch (p[0])
            {
                case 0xFA:
                    c.salt = p[1];
                    c.serverBytes = Tool.RandomBytes(3);
                    Print("login 0xFA from " + from + " salt " + c.salt);
                    Send(c, new byte[] { 0xFA, c.salt, p[2], p[3], p[4] }.Concat(c.serverBytes).Concat(Version).ToArray());
                    break;
                case 0xFB:
                    if (p[1] != c.salt || c.serverBytes == null || !Tool.ByteArrayCompare(p.Skip(2).Take(3).ToArray(), c.serverBytes)) break;
                    c.key = Tool.RandomBytes(32);
                    Print("login 0xFB: session key sent");
                    Send(c, Tool.WarpDatatoLoginPkg(0xFB, c.salt, true, Rsa(true, c.key)));
                    break;
                case 0xFC:
                    byte[] data = Tool.UnWarpLoginPkgToData(p, true);
                    byte[] rdm = data.Take(3).ToArray();
                    if (c.key == null || !Tool.ByteArrayCompare(Rsa(false, data.Skip(3).ToArray()), c.key)) { Print("login 0xFC: wrong key"); break; }
                    Print("login 0xFC: key checked");
                    Send(c, Tool.WarpDatatoLoginPkg(0xFC, c.salt, true, Chacha20.ChaChaCyp(rdm, c.key)));
                    break;
                case 0xFD:
                    var ask = Utf8Json.JsonSerializer.Deserialize<JSLoginPkg>(Chacha20.ChaChaUnCyp(Tool.UnWarpLoginPkgToData(p, true), c.key));
                    JSLoginPkg answer;
                    if (redirect != null) answer = new JSLoginPkg { usmacid = false, Reip = redirect };
                    else
                    {
                        if (!gidByMachine.TryGetValue(ask.maid, out c.gid)) gidByMachine[ask.maid] = c.gid = (uint)gidByMachine.Count + 1;
                        c.token = BitConverter.ToUInt32(Tool.RandomBytes(4), 0);
                        c.online = true;
                        answer = new JSLoginPkg { usmacid = true, gid = c.gid, token = c.token };
                    }
                    Print("login 0xFD: machine " + ask.maid + " -> " + JsonConvert.SerializeObject(answer));
                    Send(c, Tool.WarpDatatoLoginPkg(0xFD, c.salt, true, Chacha20.ChaChaCyp(Utf8Json.JsonSerializer.Serialize(answer), c.key)));
                    break;
                default:
                    if (!c.online || BitConverter.ToUInt32(p, 1) != c.token) { Print("packet from " + from + " without a login"); break; }
                    if (!Tool.UnWarpDataWlenedcypedckced(p.Skip(5).ToArray(), c.key, out byte[] plain)) { Print("packet from " + from + " fails its check"); break; }
                    OnMessage(c, Tool.UnWarpKind(plain, out byte[] payload), payload);
                    break;
            }
        }

        byte[] Rsa(bool encrypt, byte[] data)
        {
            var rsa = new Pkcs1Encoding(new RsaEngine());
            rsa.Init(encrypt, privateKey);
            return rsa.ProcessBlock(data, 0, data.Length);
        }

        void OnMessage(Client c, ushort kind, byte[] payload)
        {
            int sub = -1;
            byte[] body = payload;
            if (kind == 2 || kind == 6 || kind == 7) sub = Tool.UnWarpKind(payload, out body);
            string text = Encoding.UTF8.GetString(body);
            lock (Received) Received.Add((c.gid, kind, sub, text));
            Print("recv " + c.gid + " " + kind + " " + (sub < 0 ? "-" : sub.ToString()) + " " + text);
            switch (kind)
            {
                case 0:
                    if (characters.ContainsKey(c.gid)) Spawn(c);
                    else SendKind(c, 0, new byte[0]);
                    break;
                case 1:
                    var reg = Utf8Json.JsonSerializer.Deserialize<PlayerUpdate>(body);
                    characters[c.gid] = new PlayerUpdate(Now, c.gid, reg.SkinID, reg.MatID, 0, 0, default(Vector3), default(Vector3), default(Vector3), 999, 255);
                    Spawn(c);
                    break;
                case 2:
                case 7:
                    if (sub != 0) break;
                    var frame = JObject.Parse(text);
                    frame["Stats"] = (byte)frame["Stats"] & ~ControlBit;
                    foreach (var other in Online.Where(o => o != c))
                        SendKind(other, kind, Tool.WarpKind(0, Encoding.UTF8.GetBytes(frame.ToString(Formatting.None))));
                    break;
                case 5:
                    foreach (var other in Online) SendKind(other, 5, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(text)));
                    break;
                case 3:
                    c.online = false;
                    clients.Remove(c.ep);
                    break;
            }
        }

        float Now => (float)(DateTime.UtcNow - started).TotalSeconds;
        IEnumerable<Client> Online => clients.Values.Where(o => o.online).ToArray();

        /// <summary>The character's spawn: with the control bit to its owner, without it to the others.</summary>
        void Spawn(Client c)
        {
            var spawn = characters[c.gid];
            spawn.Timetag = Now;
            foreach (var to in Online)
            {
                spawn.Stats = (byte)(to == c ? 0x80 | ControlBit : 0x80);
                SendKind(to, 2, Tool.WarpKind(0, Utf8Json.JsonSerializer.Serialize(spawn)));
            }
        }

        void SendKind(Client c, ushort kind, byte[] payload)
        {
            byte[] body = Tool.WarpDataWlenedcypedckced(Tool.WarpKind(kind, payload), c.key);
            Send(c, new byte[] { 0 }.Concat(BitConverter.GetBytes(c.token)).Concat(body).ToArray());
        }

        void Send(Client c, byte[] data) => udp.Send(data, data.Length, c.ep);

        /// <summary>
        /// `KIND [SUB] PAYLOAD` to every client: kinds 2, 6 and 7 take a SUB; kind 3 and 5 take text,
        /// the others JSON.
        /// </summary>
        public void Command(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, 2);
            if (!ushort.TryParse(w[0], out ushort kind)) { Print("usage: KIND [SUB] PAYLOAD"); return; }
            string rest = w.Length > 1 ? w[1] : "";
            byte[] payload;
            if (kind == 2 || kind == 6 || kind == 7)
            {
                string[] s = rest.Split(new[] { ' ' }, 2);
                if (!ushort.TryParse(s[0], out ushort sub)) { Print("usage: " + kind + " SUB PAYLOAD"); return; }
                payload = Tool.WarpKind(sub, Encoding.UTF8.GetBytes(s.Length > 1 ? s[1] : ""));
            }
            else if (kind == 5) payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rest));
            else payload = Encoding.UTF8.GetBytes(rest);
            lock (clients)
            {
                foreach (var c in Online) SendKind(c, kind, payload);
                Print("sent " + line + " to " + Online.Count() + " client(s)");
            }
        }

        public void Dispose() => udp.Close();
    }
}
