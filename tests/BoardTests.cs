/*
 * Checks the message board, chat sending and the two ways the game quits: a server disconnect
 * order, and repeated Escape presses. The first two tests run in-process through Game's helpers.
 * The third starts the built game under mono against a real Server on loopback. It feeds the game
 * host commands on stdin, then reads the game's console output and the server's log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using MyCode;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>J7 the message board, J12 quit, J13 the server's disconnect order.</summary>
public class BoardTests
{
    [Fact]
    public void BoardShowsServerLinesErrorsAndChat() => Run(() =>
    {
        Spawned();
        for (int i = 1; i <= 12; i++) Send("5 line " + i);
        Assert.True(Until(() => Board.EndsWith("line 12")));
        Assert.StartsWith("line 2\n", Board);

        UnityEngine.Debug.LogError("broken");
        Frames(2);
        // Debug.LogError raises Application.logMessageReceived, and the board shows the error in
        // red with an Error: prefix.
        Assert.EndsWith("<color=red>Error:broken</color>", Board);

        Input("type hello all");
        Assert.True(Until(() => Board.EndsWith("hello all")));
        // Typed chat reaches the board and is sent once as plain text.
        Assert.Equal("hello all", Got(5).Single().text);

        Input("type /invite");
        Frames(3);
        Assert.EndsWith("请站在面前邀请\nplease stand infront of dancer", Board);
        // "/invite" only shows a local bilingual hint. The chat count stays at the single earlier
        // message.
        Assert.Single(Got(5));

        Click("TextBroad", "Dispear");
        // Dispear empties the board completely.
        Assert.Equal("", Board);
    });

    [Fact]
    public void DisconnectOrderShowsTheReasonAndQuits() => Run(() =>
    {
        Spawned();
        Send("3 server maintenance");
        Assert.True(Until(() => Board.EndsWith("Recive disconnect order.\nserver maintenance")));
        // Frames go on while the reason shows; the quit comes five seconds later.
        Frames(2);
        Assert.False(EngineLoop.Quitting);
        Assert.True(Until(() => EngineLoop.Quitting, 15));
        // quitRequested gets set during a frame, and Shutdown runs at the end of that same frame,
        // which sets Time.quit. The very next Frame therefore returns false.
        Assert.False(EngineLoop.Frame());
    });

    [Fact]
    public async System.Threading.Tasks.Task ThreeEscapesQuitSendingTheDisconnectAndTheProcessEnds()
    {
        var log = new StringWriter();
        using (var server = new GameServer.Server(IPAddress.Loopback, null, log))
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe");
            var game = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            });
            var output = game.StandardOutput.ReadToEndAsync();
            // The first press only starts the count; a pause of over 2 s starts it again.
            foreach (var line in new[] { "frames 150", "key Escape", "frames 5", "key Escape", "frames 120", "key Escape", "frames 5", "key Escape", "frames 5", "key Escape", "frames 2000" })
                game.StandardInput.WriteLine(line);
            game.StandardInput.Flush();
            // The game must exit on its own within 30 seconds; the long "frames 2000" run is cut
            // short by the quit.
            Assert.True(game.WaitForExit(30000));
            string text = await output;
            int first = text.IndexOf("press 1 times"), second = text.IndexOf("press 1 times", first + 1);
            // "press 1 times" appears twice, which shows the count restarted after the 120-frame
            // pause.
            Assert.True(first > 0 && second > first, text);
            Assert.Contains("press 2 times to quit!(再按2下退出)", text);
            // This matches the server's "recv gid kind sub text" line: gid 1 sent kind 3 with no
            // sub and the JSON null as its body.
            Assert.Contains("recv 1 3 - null", log.ToString());
            Assert.DoesNotContain("Exception", text);
        }
    }
}
