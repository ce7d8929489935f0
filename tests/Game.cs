using System;
using System.IO;
using System.Linq;
using System.Net;
using MyCode;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the host joins it. NetNew and the managers are static, so each test runs
/// in a fresh AppDomain: a program of its own, with the server stand-in beside it.
/// </summary>
public static class Game
{
    public static void Run(CrossAppDomainDelegate body)
    {
        var domain = AppDomain.CreateDomain("game", null, AppDomain.CurrentDomain.SetupInformation);
        try { domain.DoCallBack(new Guarded { body = body }.Invoke); }
        finally { AppDomain.Unload(domain); }
    }

    /// <summary>Assertion exceptions do not cross domains: their text does.</summary>
    [Serializable]
    class Guarded
    {
        public CrossAppDomainDelegate body;
        public void Invoke()
        {
            try { body(); }
            catch (Exception e) { throw new Exception(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
        }
    }

    public static readonly StringWriter ServerLog = new StringWriter();
    public static GameServer.Server ServerStub;

    /// <summary>Starts the scene and a server, and runs frames until the client is connected.</summary>
    public static void Connected()
    {
        ServerStub = new GameServer.Server(IPAddress.Loopback, null, ServerLog);
        Example.Scene.Build();
        Assert.True(Until(() => NetNew.CStatus == CStatusenum.connected));
    }

    /// <summary>Connected, registered with skin 1, and the local player spawned.</summary>
    public static GamePlayer Spawned()
    {
        Connected();
        Assert.True(Until(() => ManagerGame.register != null));
        Frames(2);
        Click("Register(Clone)", "OnNext");
        Click("Register(Clone)", "OnSelect");
        Assert.True(Until(() => ManagerGame.PlayerList.ContainsKey(NetNew.gid)));
        Frames(2);
        return ManagerGame.PlayerList[NetNew.gid];
    }

    public static bool Until(Func<bool> done, float seconds = 10)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (!done())
            if (Time.realtimeSinceStartup > end || !EngineLoop.Frame()) return done();
        return true;
    }

    public static void Frames(int n) => EngineLoop.Frames(n);
    public static void Click(string obj, string method) => Example.Program.Handle("click " + obj + " " + method);
    public static void Input(string line) => Example.Program.Handle(line);
    public static void Send(string line) => ServerStub.Command(line);
    public static string Board => Example.Scene.Board.broad.text ?? "";

    /// <summary>What the server received of a kind after login (sub -1 for kinds without one).</summary>
    public static (uint gid, int kind, int sub, string text)[] Got(int kind, int sub = -1)
    {
        lock (ServerStub.Received) return ServerStub.Received.Where(r => r.kind == kind && r.sub == sub).ToArray();
    }
}
