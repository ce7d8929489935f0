/*
 * Tests driving and the car radio through the whole client. Each test runs inside Game.Run, sends
 * packets through the server stub, steps frames, and checks the scene and what the server
 * received. Cars appear from kind-7 packets. Seating is decided by a kind-2 player packet that
 * names a car id, so the test itself answers the client's enter and leave requests.
 */
using System.Linq;
using MyCode;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>J5 cars, J6 car radio. The test plays the server's part in seating.</summary>
public class CarTests
{
    /// <summary>
    /// Car update for car 1. string.Format fills stats {0}, z position {1} and timetag {2}, and the
    /// doubled braces come out as the JSON's literal braces.
    /// </summary>
    const string Car = "7 0 {{\"CarID\":1,\"Stats\":{0},\"Pos\":{{\"x\":3,\"y\":0,\"z\":{1}}},\"Timetag\":{2}}}";
    /// <summary>
    /// Seat answer sent as a player update: {0} is the player id, {1} the car to sit in, and {2}
    /// the timetag. An id matching no car, such as 999, seats the player in none.
    /// </summary>
    const string Seat = "2 0 {{\"PlayerId\":{0},\"SkinID\":1,\"Stats\":194,\"Carid\":{1},\"siteid\":0,\"Timetag\":{2}}}";

    /// <summary>
    /// Spawns car 1 at z 0 with stats 128 and waits until the manager lists it; the client must
    /// already be connected.
    /// </summary>
    static GameCar SpawnedCar()
    {
        Send(string.Format(Car, 128, 0, 1));
        Assert.True(Until(() => ManagerGame.CarList.ContainsKey(1)));
        return ManagerGame.CarList[1];
    }

    [Fact]
    public void CarsSpawnMoveAndCarryTheDriver() => Run(() =>
    {
        var me = Spawned();
        var car = SpawnedCar();
        Assert.Equal("ID car1", car.name);
        // The first buffered frame starts the interpolation at itself; the next one glides.
        Send(string.Format(Car, 128, 0, 2));
        Frames(5);
        Send(string.Format(Car, 128, 2, 3));
        // Timetags 2 and 3 move z from 0 to 2, so seeing z above 0.2 but below 1.8 shows a glide
        // rather than a snap before it settles near 2.
        Assert.True(Until(() => car.transform.position.z > 0.2f));
        Assert.True(car.transform.position.z < 1.8f);
        Assert.True(Until(() => car.transform.position.z > 1.9f));

        // Pressing enter sends a kind-6 request for door 0 and walks the player to that door, but
        // sitting waits for the server's answer.
        Input("press EnterButton");
        Frames(3);
        Input("unpress EnterButton");
        Assert.True(Until(() => Got(6, 0).Length == 1));
        Assert.Contains("\"CarID\":1,\"doorid\":0,\"isenter\":true", Got(6, 0)[0].text);
        Assert.True((me.transform.position - car.doorsDic[0].transform.parent.parent.position).magnitude < 0.5f);

        // Once answered, the player is parented to the door's grandparent transform and the camera
        // follows the car.
        Send(string.Format(Seat, NetNew.gid, 1, 4));
        Assert.True(Until(() => me.InCar));
        Assert.Same(car.doorsDic[0].transform.parent.parent, me.transform.parent);
        Assert.Same(car.transform, FreeLookCam.only.Target);

        // Stats 224 keeps the spawn flag and sets two more, after which the car must report
        // control and engine on.
        Send(string.Format(Car, 224, 2, 4));
        Assert.True(Until(() => car.IsControl && car.EngineOn));
        // Stick forward and right for 30 frames: the car must pass z 2.5 and turn, the driver must
        // stay within one unit of it, and kind-7 updates must reach the server.
        Input("stick 0.3 1");
        Frames(30);
        Input("stick 0 0");
        Assert.True(car.transform.position.z > 2.5f && car.transform.eulerAngles.y > 1);
        Assert.True((car.transform.position - me.transform.position).magnitude < 1);
        Assert.True(Got(7, 0).Length > 0);

        Frames(50);
        Input("press EnterButton");
        Frames(3);
        Input("unpress EnterButton");
        Assert.True(Until(() => Got(6, 0).Length == 2));
        Assert.Contains("\"isenter\":false", Got(6, 0)[1].text);
        // Car 999 matches no car, which unseats the player, leaving no parent and the camera back
        // on the player.
        Send(string.Format(Seat, NetNew.gid, 999, 5));
        Assert.True(Until(() => !me.InCar));
        Assert.Null(me.transform.parent);
        Assert.Same(me.transform, FreeLookCam.only.Target);

        // Stats 0 clears the spawn flag, which removes the car.
        Send(string.Format(Car, 0, 2, 6));
        Assert.True(Until(() => !ManagerGame.CarList.ContainsKey(1)));
    });

    [Fact]
    public void RadioPlaysOnlyForTheCarThePlayerSitsIn() => Run(() =>
    {
        var me = Spawned();
        var car = SpawnedCar();
        var stream = ManagerGame.only.RudioStream;
        // A radio packet (kind 7, sub 1) sent while on foot must not start the stream.
        Send("7 1 {\"carid\":1,\"url\":\"http://radio.example/jazz\",\"name\":\"Jazz\"}");
        Frames(10);
        Assert.False(stream.isPlaying);

        Send(string.Format(Seat, NetNew.gid, 1, 2));
        Assert.True(Until(() => me.InCar));
        // The same station resent while seated plays, and the board ends with the station name in
        // both languages.
        Send("7 1 {\"carid\":1,\"url\":\"http://radio.example/jazz\",\"name\":\"Jazz\"}");
        Assert.True(Until(() => stream.isPlaying));
        Assert.Equal("http://radio.example/jazz", stream.url);
        Assert.True(Until(() => Board.EndsWith("正在播放的电台名称:<color=green>Jazz</color>\nCurrent RadioStation Name:<color=green>Jazz</color>")));

        // The url off stops the stream, a new url restarts it, and leaving the car stops it with
        // no radio packet.
        Send("7 1 {\"carid\":1,\"url\":\"off\",\"name\":\"-\"}");
        Assert.True(Until(() => !stream.isPlaying));
        Send("7 1 {\"carid\":1,\"url\":\"http://radio.example/rock\",\"name\":\"Rock\"}");
        Assert.True(Until(() => stream.isPlaying));
        Send(string.Format(Seat, NetNew.gid, 999, 3));
        Assert.True(Until(() => !me.InCar));
        Assert.False(stream.isPlaying);
    });
}
