/*
 * Tests startup and connection. The scene builds its singleton managers with the touch controls
 * hidden, and the board shows the connect attempt. Login fills gid and token as logged by the
 * server stub, and a redirecting server sends the client on to a second address.
 */
using System.Linq;
using MyCode;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class StartTests
{
    [Fact]
    public void SceneStartsInTheBoardLayoutAndShowsTheFirstNetworkLines() => Run(() =>
    {
        Example.Scene.Build();
        Frames(1);
        Assert.True(ManagerGame.only && UIManager.only && TextBroadManager.only && HeadTextManager.only && Configer.only
            && ResqManager.only && ReciveBag.only && MoneyDisplay.only && StageManager.only && FreeLookCam.only && CamerasManager.only);
        Assert.Same(UIManager.only, UIManager.uIManager);
        Assert.False(UIManager.only.MoveJoyStick.gameObject.activeSelf || UIManager.only.JumpButton.gameObject.activeSelf
            || UIManager.only.EnterButton.gameObject.activeSelf || UIManager.only.TouchPad.gameObject.activeSelf);
        // With no server started, the board still shows the attempt on the loopback address.
        Assert.True(Until(() => Board.Contains("Try Connecting:127.0.0.1")));
        Assert.Contains("sort IP:127.0.0.1", Board);
    });

    [Fact]
    public void ConnectLogsInAndAsksForTheCharacter() => Run(() =>
    {
        Connected();
        // Parses the JSON after the arrow in the single log line starting with login 0xFD, and
        // compares its gid and token with the client's.
        var login = JObject.Parse(ServerLog.ToString().Split('\n').Single(l => l.StartsWith("login 0xFD")).Split(new[] { "-> " }, 2, System.StringSplitOptions.None)[1]);
        Assert.Equal((uint)login["gid"], NetNew.gid);
        Assert.Equal((uint)login["token"], NetNew.token);
        Assert.True(Until(() => ManagerGame.register != null));
        Assert.Single(Got(0));
        Assert.True(Until(() => Board.Contains("Connect Successful.(连接成功)")));
    });

    [Fact]
    public void RedirectedLoginConnectsToTheOtherServer() => Run(() =>
    {
        using (var first = new GameServer.Server(System.Net.IPAddress.Loopback, "127.0.0.2", System.IO.TextWriter.Null))
        {
            ServerStub = new GameServer.Server(System.Net.IPAddress.Parse("127.0.0.2"), null, ServerLog);
            Example.Scene.Build();
            Assert.True(Until(() => NetNew.CStatus == CStatusenum.connected));
            Assert.True(Until(() => Got(0).Length == 1));
            Assert.Empty(first.Received);
        }
    });
}
