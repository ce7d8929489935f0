/*
 * Runs the UDP client link to the game servers: discovery by DNS, a multi-step login handshake,
 * and encrypted data packets in both directions. The static constructor resolves the service name
 * into serverlist and starts the send thread. Update picks servers and retries logins on timeouts.
 * The receive thread, started by the first StartLogin, moves CStatus through the handshake states
 * and, once connected, decodes data packets into ReciveBuff. Objects added to SendBuff are
 * serialised and sent by the send thread. salt, qe, rdm and pwd are handshake state shared between
 * StartLogin and the receive thread.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System;
using System.Security.Cryptography;

namespace MyCode
{
    public static class NetNew
    {

        public const bool DevMode = false;
        const string DevServerDomin = "devserver.gameservice.example";
        const string ServerDomin = "servers.gameservice.example";
        /// <summary>
        /// The receive thread fills this queue and other threads read it, hence a concurrent queue.
        /// </summary>
        public static ConcurrentQueue<SysRpc> ReciveBuff = new ConcurrentQueue<SysRpc>();
        /// <summary>
        /// Only SendThread takes from this collection, blocking in Take until an item is added.
        /// </summary>
        public static BlockingCollection<SysRpc> SendBuff = new BlockingCollection<SysRpc>();
        public const float FindIPTimeOut = 1.5f;
        public const uint MAXTryConnectcount = 1;
        /// <summary>
        /// This is in milliseconds, compared with DateTime, while FindIPTimeOut is in seconds of
        /// Time.time.
        /// </summary>
        public const float ConnectTimeOut = 5000;
        const int port = 2333;
        static string macid = SystemInfo.deviceUniqueIdentifier;
        static IPEndPoint remoteip;
        public static UdpClient udpClient = new UdpClient();

        /// <summary>
        /// The handshake moves through reqshake, waitcyp, waitcheckserver, waitlogincomfirm and
        /// connected; any failed check sets stop.
        /// </summary>
        static CStatusenum status = CStatusenum.tryconnect;
        public static CStatusenum CStatus { get => status; set => status = value; }
        public static uint token;
        public static uint gid; //account gid
        /// <summary>
        /// The session key from the 0xFB reply. It is used for every later 0xFC/0xFD step and for
        /// all data packets in both directions.
        /// </summary>
        static byte[] pwd;
        /// <summary>
        /// Every StartLogin increments this value, and the server echoes it in byte 1. Replies
        /// carrying an older salt fail the check in ReciveThread and are dropped silently. As a
        /// byte, it wraps from 255 to 0.
        /// </summary>
        static byte salt;
        /// <summary>
        /// These are the three random bytes the server must echo in bytes 2–4 of its 0xFA reply.
        /// </summary>
        static byte[] qe;
        /// <summary>
        /// These are the three random bytes sent in front of the 0xFC payload. The server's 0xFC
        /// reply must decrypt to exactly these bytes.
        /// </summary>
        static byte[] rdm;

        public static bool Sorted = false;
        static Server currentserver;
        public static List<Server> serverlist = new List<Server>();
        static DateTime LastSendtime = DateTime.UtcNow;
        /// <summary>
        /// Counts the retries against the current server. It is reset to 0 when Update moves on to
        /// another server.
        /// </summary>
        static uint ResendCount = 0;
        static bool first = true;
        static float startNetTime;
        /// <summary>
        /// Holds the index of the next entry GetNextServer hands out. It stays -1 until the first
        /// pick from the list.
        /// </summary>
        public static int futureserver = -1;

        public static float SendRate = 3;
        /// <summary>
        /// Both threads are created here but started elsewhere: the send thread in the static
        /// constructor and the receive thread in StartLogin.
        /// </summary>
        static Thread RecThread = new Thread(ReciveThread);
        static Thread Sdhread = new Thread(SendThread);
        public static DateTime LastReciveTime;

        /// <summary>
        /// Runs once, on first use of NetNew. It tries up to five DNS lookups and stops at the
        /// first success.
        /// </summary>
        static NetNew()
        {
            try
            {

                IPAddress[] IP = null;
                startNetTime = Time.time;

                for (int i = 1; i <= 5; i++)
                {
                    try
                    {
                        IP = Dns.GetHostAddresses(ServerDomin); break;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Dns Error(" + i + ")");

                    }
                }

                // Every resolved address becomes a Server. Their order is settled later by the
                // one-time sort in GetNextServer.
                foreach (var item in IP)
                {
                    serverlist.Add(new Server(item));
                }


                startNetTime = Time.time;
                // The send thread starts only when at least one address was found. With none, the
                // client shows a message, blocks the calling thread for five seconds and quits.
                if (serverlist.Count > 0)
                {
                    Sdhread.Start();
                    Debug.Log("Servers count:" + serverlist.Count);
                }
                else
                {
                    TextBroadManager.only.ShowMessage("DNS Error!");
                    Thread.Sleep(5000);
                    Application.Quit();
                }
            }
            catch (Exception )
            {
                // Any exception while looking up or building the list ends the same way: a
                // message, a five-second wait, then quit.
                TextBroadManager.only.ShowMessage("DNS Exception!Quit!");
                Thread.Sleep(5000);
                Application.Quit();
            }


        }
        /// <summary>
        /// Begins one login attempt against s. Status becomes reqshake before the null check, and
        /// the receive thread is started only if it is not already running.
        /// </summary>
        static public void StartLogin(Server s)
        {
           
            currentserver = s;
            CStatus = CStatusenum.reqshake;

            if(!RecThread.IsAlive) RecThread.Start();

            if (s == null)
            {
                TextBroadManager.AddMessage(Tool.TextSetColor("red", "Find Null ServerIP.Quit!"));

                Thread.Sleep(5000);
                Application.Quit();
                return;
            }

            remoteip = new IPEndPoint(s.iP, port);
            // Connect fixes the default destination, so later sends without an endpoint, including
            // those from LoginSend and OutPut, go to this server.
            udpClient.Connect(remoteip);

            // The request layout is: byte 0 is 0xFA, byte 1 the new salt, bytes 2–4 the qe
            // challenge, bytes 5–8 the client version. The rest of the 400 bytes stay zero.
            byte[] QeRequest = new byte[400];
            QeRequest[0] = 0xFA;
            salt++;
            qe = Tool.RandomBytes(3);

            QeRequest[1] = salt;
            QeRequest[2] = qe[0];
            QeRequest[3] = qe[1];
            QeRequest[4] = qe[2];
            Array.Copy(ManagerGame.version, 0, QeRequest, 5, 4);
            TextBroadManager.AddMessage("Try Connecting:" + s.iP + "|" + s.ping.time + "ms(" + salt + ")");
            LoginSend(QeRequest);
        }
        /// <summary>
        /// Records the time of the send, which Update compares against ConnectTimeOut before
        /// retrying.
        /// </summary>
        static void LoginSend(byte[] send)
        {
            LastSendtime = DateTime.UtcNow;
            udpClient.Send(send, send.Length);
        }
        /// <summary>
        /// Waits FindIPTimeOut seconds after startNetTime. The first call after that logs in to the
        /// first server at once. Later calls retry whenever ConnectTimeOut passes with no new login
        /// send.
        /// </summary>
        public static void Update()
        {

            // A stopped handshake or a quit tries no more logins.
            if (CStatus == CStatusenum.connected || CStatus == CStatusenum.stop) return;
            

            if (Time.time - startNetTime > FindIPTimeOut)
            {

                if (first)
                {
                    first = false;
                    if (GetNextServer(out Server s))
                        StartLogin(s);
                    return;
                }

                if ((DateTime.UtcNow - LastSendtime).TotalMilliseconds > ConnectTimeOut )
                {

                    // Each server gets three attempts. The first is the initial send. On timeouts,
                    // ResendCount goes from 0 to 1 and then from 1 to 2, each with a resend. On
                    // the next timeout the count is 2, so the next server is tried and the count
                    // is reset.
                    if (ResendCount > 1)
                    {
                        if (GetNextServer(out Server s))
                        {
                            StartLogin(s);
                            ResendCount = 0;
                        }
                        else
                        {
                            // When the list has wrapped, GetNextServer returns false and sets
                            // futureserver back to 1. The current server is retried and
                            // ResendCount stays above 1, so the next timeout tries serverlist[1].
                            // With a single server, that same server keeps being retried.
                            StartLogin(currentserver);
                            ResendCount++;
                        }
                        
                    }
                    else
                    {
                        StartLogin(currentserver);
                        ResendCount++;
                    }

                }

            }
        }

        /// <summary>
        /// Sorts serverlist on the first call only, and logs each address with its ping time. A
        /// non-empty DebugIP replaces the list. Because futureserver then stays -1, the same debug
        /// address is returned on every call.
        /// </summary>
        static bool GetNextServer(out Server server)
        {
            if (!Sorted)
            {
                serverlist.Sort();
                Sorted = true;
                foreach (var item in serverlist)
                {
                    TextBroadManager.AddMessage("sort IP:" + item.iP + "|" + item.ping.time);
                }
            }
            if (serverlist.Count > 0)
            {
                if (futureserver == -1)
                {
                    if (ManagerGame.only.DebugIP != null && ManagerGame.only.DebugIP != "")
                        server = new Server(IPAddress.Parse(ManagerGame.only.DebugIP));
                    else
                    {
                        server = serverlist[0];
                        futureserver = 1;
                    }
                    return true;
                }

                else
                {
                    // The index wraps after the last entry. With three servers, futureserver goes
                    // 1, 2, 3, handing out serverlist[1] and serverlist[2]. At 3 the call sets the
                    // out value to serverlist[0], resets futureserver to 1 and returns false.
                    if(futureserver + 1 > serverlist.Count)
                    {
                        server = serverlist[0];
                        futureserver = 1;
                        return false;
                    }
                    else
                    {
                        server = serverlist[futureserver];
                        futureserver++;
                        return true;
                    }
                }

            }

            else
            {
                // An empty list quits after five seconds. The empty Server is only there to fill
                // the out parameter.
                TextBroadManager.only.ShowMessage(Tool.TextSetColor("red", "Find Null ServerIP.Quit!"));
                Debug.LogError("Find Null ServerIP.Quit!");
                Thread.Sleep(5000);
                Application.Quit();
                server = new Server();
                return false;
            }
        }
        public static void DisLink()
        {
           
            Debug.Log("主动断开连接");
            // Protocol 3 with the UTF-8 bytes of "null" tells the server the client is leaving. It
            // goes through SendData, so it relies on the pwd and token of a finished login.
            SendData(3, System.Text.Encoding.UTF8.GetBytes("null"));
        }
        public static void OnQuit()
        {
            if (CStatus == CStatusenum.connected)
            {
                // ManagerGame calls this from OnApplicationQuit and again from OnDestroy; the
                // second call must not send on the closed socket.
                CStatus = CStatusenum.stop;
                DisLink();
            }
            // Also while still connecting, so no socket or thread outlives the quit.
            RecThread.Abort();
            Sdhread.Abort();
            udpClient.Close();
        }
        /// <summary>
        /// Loops for the life of the thread. Receive blocks and overwrites remoteip with the
        /// sender's endpoint. Byte 0 decides the path: below 0xFA while connected means a data
        /// packet; otherwise it is a login step whose byte 1 must match the current salt.
        /// </summary>
        static void ReciveThread()
        {
            while (true)
            {
                try
                {
                    var recbyte = udpClient.Receive(ref remoteip);
                    LastReciveTime = DateTime.UtcNow;
                    if (CStatus == CStatusenum.connected && recbyte[0] < 0xfa)
                    {
                        // The first five bytes are a header and are skipped. The rest is unwrapped
                        // with pwd, and a packet that fails to unwrap is dropped.
                        byte[] data = new byte[recbyte.Length - 5];
                        Array.Copy(recbyte, 5, data, 0, data.Length);
                        if (Tool.UnWarpDataWlenedcypedckced(data, pwd, out byte[] sysrpc))
                        {

                            // The leading kind selects the payload type. Kinds 2, 6 and 7 carry a
                            // second kind in front of their JSON.
                            ushort xieyi = Tool.UnWarpKind(sysrpc, out byte[] rpc);

                            SysRpc reciveitem = new SysRpc(true);

                            switch (xieyi)
                            {
                                case 0:
                                    {
                                        reciveitem = new SysRpc() { xieyi = xieyi, rpcobject = null };
                                        break;
                                    }

                                case 1:
                                    {
                                        var playerUpdate = Utf8Json.JsonSerializer.Deserialize<PlayerUpdate>(rpc);
                                        reciveitem = new SysRpc(false, xieyi, playerUpdate);
                                        break;
                                    }

                                case 2:
                                    {
                                        // Sub-kind 0 is a PlayerUpdate and sub-kind 1 a bag list.
                                        // Any other sub-kind leaves reciveitem as built by
                                        // SysRpc(true).
                                        ushort zxieyi = Tool.UnWarpKind(rpc, out byte[] obj);
                                        switch (zxieyi)
                                        {
                                            case 0:
                                                reciveitem = new SysRpc(false, 2, zxieyi, Utf8Json.JsonSerializer.Deserialize<PlayerUpdate>(obj));
                                                break;

                                            case 1:
                                                var bag = Utf8Json.JsonSerializer.Deserialize<List<BagItem>>(obj);
                                                reciveitem = new SysRpc(false, xieyi, zxieyi, bag);
                                                break;
                                        }

                                        break;
                                    }
                                case 3:
                                    {
                                        reciveitem = new SysRpc(false, xieyi, rpc);
                                        break;
                                    }

                                case 5:
                                    {
                                        // Kind 5 is text with every double quote removed, so a
                                        // JSON string arrives bare.
                                        reciveitem = new SysRpc(false, xieyi, System.Text.Encoding.UTF8.GetString(rpc).Replace("\"", ""));
                                        break;
                                    }

                                case 6:
                                    {
                                        ushort cmdtype = Tool.UnWarpKind(rpc, out byte[] objc);

                                        switch (cmdtype)
                                        {
                                            case 1:
                                                {

                                                    var moneyset = Utf8Json.JsonSerializer.Deserialize<SetMoney>(objc);

                                                    reciveitem = new SysRpc(false, 6, 1, moneyset);
                                                    break;
                                                }
                                            case 2:
                                                {
                                                    Debug.Log("RP:9:" + System.Text.Encoding.UTF8.GetString(objc));
                                                    var stageinfo = Utf8Json.JsonSerializer.Deserialize<stage>(objc);
                                                    reciveitem = new SysRpc(false, 6, 2, stageinfo);
                                                    break;
                                                }
                                            default:
                                                {
                                                    Debug.LogError("Deserialize6:UnKnow CMDType!;" + cmdtype);
                                                    break;
                                                }
                                        }

                                        break;
                                    }
                                case 7:
                                    {
                                        ushort cartype = Tool.UnWarpKind(rpc, out byte[] objc);
                                        // Car sub-kind 0 is a CarUpdate and 1 a CarRadio. Other
                                        // values leave reciveitem as built by SysRpc(true).
                                        if (cartype == 0)
                                        {
                                           
                                            var ss = Utf8Json.JsonSerializer.Deserialize<CarUpdate>(objc);
                                            reciveitem = new SysRpc(false, 7, 0, ss);
                                        }
                                        else if (cartype == 1)
                                        {
                                            var ss = Utf8Json.JsonSerializer.Deserialize<CarRadio>(objc);
                                            reciveitem = new SysRpc(false, 7, 1, ss);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        TextBroadManager.AddMessage("未知SysRpc协议:" + xieyi);
                                        break;
                                    }
                            }
                            // Only items whose empty flag is false reach ReciveBuff.
                            if (!reciveitem.empty) ReciveBuff.Enqueue(reciveitem);
                        }
                    }
                    else if (CStatus != CStatusenum.connected && salt == recbyte[1])
                    {
                        // First step, the 0xFA reply. A reply under 12 bytes cannot hold the
                        // version in bytes 8–11, so it stops the login.
                        if (recbyte[0] == 0xfa && CStatus == CStatusenum.reqshake)
                        {
                            if (recbyte.Length < 12)
                            {
                                TextBroadManager.AddMessage("和服务器版本不同,程序停止");
                                CStatus = CStatusenum.stop;
                            }
                            else
                            {
                                // The server must echo qe in bytes 2–4. Its own bytes 5–7 are sent
                                // back in a 0xFB packet, but only when its version equals
                                // ManagerGame.version.
                                if (recbyte[2] == qe[0] && recbyte[3] == qe[1] && recbyte[4] == qe[2])
                                {
                                    byte[] servervi = new byte[] { recbyte[8], recbyte[9], recbyte[10], recbyte[11] };
                                    Debug.Log("250 server version:" + recbyte[8] + "." + recbyte[9] + "." + recbyte[10] + "." + recbyte[11]);
                                    if (Tool.ByteArrayCompare(servervi, ManagerGame.version))
                                    {
                                        recbyte[0] = 0xfb;
                                        byte[] vibyte = new byte[] { 0xfb, salt, recbyte[5], recbyte[6], recbyte[7] };
                                        LoginSend(vibyte);
                                        Debug.Log("接到服务器250包正确,并发送251:" + PrintBytes(vibyte));
                                        CStatus = CStatusenum.waitcyp;
                                    }
                                    else
                                    {
                                        Debug.LogError("和服务器版本不同,程序停止");
                                        CStatus = CStatusenum.stop;
                                    }

                                }
                                else
                                {
                                    Debug.LogError("接到服务器250包,回答qe不正确,服务器ip验证失败");
                                    CStatus = CStatusenum.stop;
                                }
                            }
                        }
                        else if (recbyte[0] == 0xfb && CStatus == CStatusenum.waitcyp)
                        {
                            // Second step: the 0xFB reply carries the session key, which becomes
                            // pwd after Rsa.Jiemi. The key is sent back through Rsa.Jiami,
                            // prefixed with the three rdm bytes, as a 0xFC packet.
                            pwd = Rsa.Jiemi(Tool.UnWarpLoginPkgToData(recbyte, true));
                            Debug.Log("收到251,公钥解密后密码长度:" + pwd.Length);
                            byte[] crrsapwd = Rsa.Jiami(pwd);
                            rdm = Tool.RandomBytes(3);
                            byte[] rsapwd = new byte[crrsapwd.Length + rdm.Length];
                            Array.Copy(rdm, 0, rsapwd, 0, rdm.Length);
                            Array.Copy(crrsapwd, 0, rsapwd, rdm.Length, crrsapwd.Length);
                            byte[] reqrand = Tool.WarpDatatoLoginPkg(0xfc, salt, true, rsapwd);
                            Debug.Log("生成随机数,发送252");
                            LoginSend(reqrand);
                            CStatus = CStatusenum.waitcheckserver;
                        }
                        else if (recbyte[0] == 0xfc && CStatus == CStatusenum.waitcheckserver)
                        {
                            // Third step: the 0xFC reply must decrypt under pwd to the same bytes
                            // as rdm. Comparing the Base64 strings compares the two arrays byte
                            // for byte.
                            byte[] recrdm = Chacha20.ChaChaUnCyp(Tool.UnWarpLoginPkgToData(recbyte, true), pwd);
                            if (Convert.ToBase64String(recrdm) == Convert.ToBase64String(rdm))
                            {
                                Debug.Log("收到252,比较随机树正确,发送253");

                                // Fourth step: a JSLoginPkg with usmacid false and this device's
                                // identifier, encrypted under pwd, is sent as 0xFD.
                                byte[] jsmac = Tool.WarpDatatoLoginPkg(0xfd, salt, true, Chacha20.ChaChaCyp(Utf8Json.JsonSerializer.Serialize<JSLoginPkg>(new JSLoginPkg() { usmacid = false, maid = macid }), pwd));
                                LoginSend(jsmac);
                                CStatus = CStatusenum.waitlogincomfirm;
                            }
                            else
                            {
                                Debug.Log("收到252,比较错误");
                                CStatus = CStatusenum.stop;
                            }
                        }
                        else if (recbyte[0] == 0xfd && CStatus == CStatusenum.waitlogincomfirm)
                        {
                            byte[] confirm = Chacha20.ChaChaUnCyp(Tool.UnWarpLoginPkgToData(recbyte, true), pwd);
                            Debug.Log("收到253:" + System.Text.Encoding.UTF8.GetString(confirm));
                            JSLoginPkg pck = Utf8Json.JsonSerializer.Deserialize<JSLoginPkg>(confirm);
                            // usmacid true in the reply means the login is accepted: gid and token
                            // are stored, and OnLogined asks for character info. False means the
                            // server names another address in Reip. Status goes to stop, and
                            // StartLogin on that address sets it back to reqshake with a new salt.
                            // An address that fails to parse is only logged, and the status stays
                            // at stop.
                            if (pck.usmacid)
                            {
                                CStatus = CStatusenum.connected;

                                gid = pck.gid;
                                token = pck.token;

                                TextBroadManager.AddMessage("Connect Successful.(连接成功)");
                                OnLogined(token);
                               
                               
                            }
                            else
                            {
                                CStatus = CStatusenum.stop;
                                Debug.Log("Server require ReLink:" + pck.Reip);
                                try
                                {
                                    IPAddress r = IPAddress.Parse(pck.Reip);
                                    StartLogin(new Server(r));
                                }
                                catch (Exception e)
                                {
                                    Debug.Log("Relink ip error:" + e);
                                }
                            }
                           
                        }
                        else Debug.LogWarning("未知登录包");

                    }
                }
                catch (ThreadAbortException)
                {
                    // OnQuit aborts this thread while it waits in Receive; that is the quit, not
                    // an error to show.
                }
                catch (Exception err)
                {
                    // Any other error is logged, and the loop pauses for half a second before
                    // receiving again.
                    Debug.LogError("ReciveThread:" + err);
                    Thread.Sleep(500);
                }
            }
        }
        static void OnLogined(uint token)
        {
          

            ReqCharacterInfo();
        }
        /// <summary>
        /// Writes each byte in decimal followed by a dot: {1, 250} gives "1.250.".
        /// </summary>
        public static string PrintBytes(byte[] all)
        {
            string s = "";
            foreach (var item in all)
            {
                s += item + ".";
            }
            return s;
        }
        /// <summary>
        /// Puts the protocol kind in front of the payload, wraps the result with pwd through
        /// Tool.WarpDataWlenedcypedckced, and hands it to OutPut.
        /// </summary>
        public static void SendData(ushort xieyi,byte[] data)
        {
           
            var outData = Tool.WarpDataWlenedcypedckced(Tool.WarpKind(xieyi, data), pwd);
            OutPut(outData, outData.Length,null);
        }
        /// <summary>
        /// Adds a five-byte header: byte 0 is 0, and bytes 1–4 hold the token in BitConverter's
        /// host byte order. For size 10 the datagram is 15 bytes. Only the first size bytes of data
        /// are copied.
        /// </summary>
        public static void OutPut(byte[] data, int size,object ip)
        {

            byte[] outData = new byte[size + 5];
            byte[] bToken = BitConverter.GetBytes(token);

            outData[0] = 0;
            Array.Copy(bToken, 0, outData, 1, 4);
            Array.Copy(data, 0, outData, 5, size);

            udpClient.Send(outData, outData.Length);
        }
        static void ReqCharacterInfo()
        {
            // Protocol 0 with two zero bytes asks for the character info once login completes.
            SendData(0, new byte[2]);
           
        }
        /// <summary>
        /// Take blocks until an item is queued. Kinds 2 and 7 wrap PlayerUpdate or CarUpdate JSON
        /// under subxieyi. Any other kind wraps its object under xieyi itself, and SendData then
        /// adds xieyi again, so those packets carry the kind twice.
        /// </summary>
        static void SendThread()
        {
            while (true)
            {
                try
                {
                    SysRpc rpcitem = SendBuff.Take();

                    byte[] send;
                    if (rpcitem.xieyi == 2)
                    {
                        send = Tool.WarpKind(rpcitem.subxieyi, Utf8Json.JsonSerializer.Serialize((PlayerUpdate)rpcitem.rpcobject));
                    }
                    else if (rpcitem.xieyi == 7)
                    {
                        send = Tool.WarpKind(rpcitem.subxieyi, Utf8Json.JsonSerializer.Serialize((CarUpdate)rpcitem.rpcobject));
                    }
                    else send = Tool.WarpKind(rpcitem.xieyi, Utf8Json.JsonSerializer.Serialize<object>(rpcitem.rpcobject));

                    SendData(rpcitem.xieyi, send);
                }
                catch (ThreadAbortException)
                {
                    // OnQuit aborts this thread while it waits in Take.
                }
                catch (Exception err)
                {
                    // One failed item is logged; the items after it are still sent.
                    Debug.LogError("SendThread:" + err);
                }
            }
        }
        public static void SendSysCmd(ushort subxieyi, object obj)
        {
            // Sends on the calling thread, without going through SendBuff. The layout is kind 6,
            // then subxieyi, then the object's JSON, the same nesting the receive side reads for
            // kind 6.
            SendData(6, Tool.WarpKind(subxieyi, Utf8Json.JsonSerializer.Serialize<object>(obj)));
        }
    }
}
