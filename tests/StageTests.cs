/*
 * Tests the dance stage. Walking forward selects dancer 0, and /invite then sends a kind-5 text;
 * walking back clears the choice. A kind-6 sub-2 packet moves a dancer to a stage place, plays its
 * animation and the music, and returns it to its spot when the dance ends.
 */
using System.Linq;
using MyCode;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>J11 the dance stage.</summary>
public class StageTests
{
    [Fact]
    public void WalkingToADancerSelectsItAndTheStagePacketMakesItDance() => Run(() =>
    {
        var me = Spawned();
        var stage = StageManager.only;
        Input("stick 0 1");
        // Walking forward reaches dancer 0 within 3 seconds, after which the board shows the
        // invite tip and the dancer's OnChoose is set.
        Assert.True(Until(() => stage.CurrentSelectDancerID == 0, 3));
        Input("stick 0 0");
        Assert.True(Until(() => Board.Contains("TIP:Touch here to input <color=green>/invite</color> to invite dancer.")));
        Assert.True(stage.AllDancer[0].Animtor.GetBool("OnChoose"));
        Input("type /invite");
        Assert.True(Until(() => Got(5).Length == 1));
        // The invite text names dancer 0 followed by a number.
        Assert.Matches(@"^/invite 0 \d+$", Got(5).Single().text);

        Input("stick 0 -1");
        // Walking back away resets the choice to 99.
        Assert.True(Until(() => stage.CurrentSelectDancerID == 99, 3));
        Input("stick 0 0");

        var dancer = stage.AllDancer[1];
        var trigger = dancer.transform.position;
        // Stack key 0 is the place index. Dancer 1 stands there playing animation 3 while the url
        // plays, and its trigger is disabled meanwhile.
        Send("6 2 {\"url\":\"http://music.example/a.mp3\",\"stacks\":{\"0\":{\"dancerid\":1,\"animid\":3,\"animfixtime\":0}}}");
        Assert.True(Until(() => dancer.isdancing));
        Assert.Equal(stage.loclStckPos[0].position, dancer.transform.position);
        Assert.Equal("3", dancer.Animtor.GetCurrentAnimatorStateInfo(1).name);
        Assert.Equal("http://music.example/a.mp3", ManagerGame.only.RudioStream.url);
        Assert.True(ManagerGame.only.RudioStream.isPlaying);
        Assert.False(stage.GetComponentsInChildren<choosetriger>()[1].CanTriger);

        // Within 5 seconds the dance ends, the dancer returns to its trigger position, the music
        // stops and the trigger works again.
        Assert.True(Until(() => !dancer.isdancing, 5));
        Assert.Equal(trigger, dancer.transform.position);
        Assert.False(ManagerGame.only.RudioStream.isPlaying);
        Assert.True(stage.GetComponentsInChildren<choosetriger>()[1].CanTriger);

        // More dancers than places: dancer 2 dances in place 1.
        Send("6 2 {\"url\":\"off\",\"stacks\":{\"1\":{\"dancerid\":2,\"animid\":1,\"animfixtime\":0}}}");
        Assert.True(Until(() => stage.AllDancer[2].isdancing));
        Assert.Equal(stage.loclStckPos[1].position, stage.AllDancer[2].transform.position);
    });
}
