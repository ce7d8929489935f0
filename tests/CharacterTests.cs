/*
 * Tests character creation on the register screen, remote players driven by kind-2 packets, and
 * local movement. The register screen is driven by Click calls on its methods, remote players by
 * Send, and the local player by Input lines. Results are read from the scene, the head labels and
 * the packets the server received.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using MyCode;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>J2 character creation, J3 other players, J4 the local player.</summary>
public class CharacterTests
{
    /// <summary>
    /// Returns the label text shown over a player's head, looked up through HeadTextManager.
    /// </summary>
    static string HeadLabel(GamePlayer p) { HeadTextManager.GetHeadText(p, out var h); return h.text.text; }

    [Fact]
    public void RegisterScreenPicksSkinAndMaterialThenSpawnsTheLocalPlayer() => Run(() =>
    {
        // The culture is set to German before the scene starts, so the register buttons must come
        // out in German. The later switch to Chinese checks that the text is re-read when the
        // screen reopens.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        Connected();
        Assert.True(Until(() => ManagerGame.register != null));
        Frames(2);
        var reg = ManagerGame.register.GetComponent<RegisterManager>();
        Assert.Equal(new[] { "Zurück", "Auswählen", "Weiter" }, new[] { reg.Previous.text, reg.Select.text, reg.Next.text });
        var skin = GameObject.Find("Skin").GetComponent<GamePlayer>();
        // The preview skin plays heckshirt on animator layer 5, and skin 0 costs $0 and shows the
        // unlock icon.
        Assert.Equal("heckshirt", skin.AnimPlay.Animator.GetCurrentAnimatorStateInfo(5).name);
        Assert.Equal("SkinID:0 Price:$0", HeadLabel(skin));
        HeadTextManager.GetHeadText(skin, out var head);
        var icon = head.GetComponentInChildren<LockIcon>();
        Assert.Equal("unlock", icon.image.sprite.name);

        // OnPre from skin 0 wraps to skin 2, which has no price and shows the lock. The two OnNext
        // steps then go 2 to 0 to 1, which is priced $300.
        Click("Register(Clone)", "OnPre");
        Assert.Equal(2u, skin.SkinID);
        Assert.Equal("SkinID:2 Price UnKonw", HeadLabel(skin));
        Assert.Equal("lock", icon.image.sprite.name);
        Click("Register(Clone)", "OnNext");
        Click("Register(Clone)", "OnNext");
        Assert.Equal("SkinID:1 Price:$300", HeadLabel(skin));
        // Material steps are separate from the skin. After one step up, which shows material2, and
        // two down, the chosen MatID is 1.
        Click("Register(Clone)", "OnColorUp");
        Assert.Equal("material2", skin.mineskmeshrender.material.name);
        Click("Register(Clone)", "OnColorDown");
        Click("Register(Clone)", "OnColorDown");
        Assert.Equal(1u, skin.MatID);

        // Selecting sends one kind-1 packet with the chosen skin and material. Then the register
        // screen and preview are destroyed, and the local player spawns under control with the
        // camera on it and the touch controls shown.
        Click("Register(Clone)", "OnSelect");
        Assert.True(Until(() => ManagerGame.PlayerList.ContainsKey(NetNew.gid)));
        Assert.Contains("\"SkinID\":1,\"MatID\":1", Got(1).Single().text);
        Frames(2);
        var me = ManagerGame.PlayerList[NetNew.gid];
        Assert.True(ManagerGame.register == null && GameObject.Find("Skin") == null);
        Assert.Equal("ID" + NetNew.gid, me.name);
        Assert.True(me.IsCon && me.GetComponent<PlayerController3>().enabled);
        Assert.Equal((1u, 1u), (me.SkinID, me.MatID));
        Assert.Same(me.transform, FreeLookCam.only.Target);
        Assert.True(UIManager.only.MoveJoyStick.gameObject.activeSelf && UIManager.only.JumpButton.gameObject.activeSelf);

        // Typing /changeskin after switching to Chinese reopens the register screen with its
        // Select label in Chinese.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
        Input("type /changeskin");
        Frames(1);
        Assert.Equal("选择", ManagerGame.register.GetComponent<RegisterManager>().Select.text);
    });

    [Fact]
    public void OtherPlayersSpawnMoveSmoothlyAndLeave() => Run(() =>
    {
        Spawned();
        // Stats 144 sets the spawn and hold flags in the bit order tested in WireTests. Player 7
        // therefore appears holding weapon 2, a rifle, and is not locally controlled.
        Send("2 0 {\"PlayerId\":7,\"SkinID\":2,\"MatID\":1,\"WeaponID\":2,\"Stats\":144,\"pos\":{\"x\":2,\"y\":0,\"z\":2},\"Timetag\":1}");
        Assert.True(Until(() => ManagerGame.PlayerList.ContainsKey(7)));
        var other = ManagerGame.PlayerList[7];
        Assert.Equal((2u, 1u, 2u), (other.SkinID, other.MatID, other.WeaponId));
        Assert.True(other.Hold && !other.IsCon);
        Assert.Equal("Rifle(Clone)", other.HandR.GetChild(0).name);
        Assert.Equal("ID7", HeadLabel(other));

        // A position two units on must be seen between z 2.1 and 3.5 before reaching 3.9, so a
        // snap fails.
        Send("2 0 {\"PlayerId\":7,\"SkinID\":2,\"MatID\":1,\"WeaponID\":2,\"Stats\":144,\"pos\":{\"x\":2,\"y\":0,\"z\":4},\"Timetag\":2}");
        Assert.True(Until(() => other.transform.position.z > 2.1f));
        Assert.True(other.transform.position.z < 3.5f);
        Assert.True(Until(() => other.transform.position.z > 3.9f));

        HeadTextManager.GetHeadText(other, out var head);
        Assert.True(head.text.enabled);
        // Moving player 7 far away, to z 60, must disable its head label.
        Send("2 0 {\"PlayerId\":7,\"SkinID\":2,\"MatID\":1,\"WeaponID\":2,\"Stats\":144,\"pos\":{\"x\":2,\"y\":0,\"z\":60},\"Timetag\":3}");
        Assert.True(Until(() => !head.text.enabled));

        // A reload change makes a zero-length block; the blend values stay numbers.
        Send("2 0 {\"PlayerId\":7,\"SkinID\":2,\"MatID\":1,\"WeaponID\":2,\"Stats\":152,\"pos\":{\"x\":2,\"y\":0,\"z\":61},\"Timetag\":4}");
        Assert.True(Until(() => other.Reload));
        Frames(2);
        Assert.True(Mathf.Abs(other.AnimPlay.MoveV) < 100 && Mathf.Abs(other.AnimPlay.MoveH) < 100);

        // Stats 0 removes player 7. A frame later, Unity's destroyed-object equality makes both
        // the player and its label compare equal to null.
        Send("2 0 {\"PlayerId\":7,\"Stats\":0,\"Timetag\":5}");
        Assert.True(Until(() => !ManagerGame.PlayerList.ContainsKey(7)));
        Frames(1);
        Assert.True(other == null && head == null);
    });

    [Fact]
    public void LocalPlayerWalksAimsJumpsAndSleepsWhenStill() => Run(() =>
    {
        // An item queued before the handshake ends cannot be sent; the moves after it still go.
        NetNew.SendBuff.Add(new SysRpc(false, 2, 0, new PlayerUpdate()));
        var me = Spawned();
        // Turning IsCon off and on again must leave the controller enabled.
        me.IsCon = false;
        me.IsCon = true;
        Assert.True(me.GetComponent<PlayerController3>().enabled);
        // With the camera turned 90 degrees about y, stick forward moves the player along +x with
        // z near 0. One sent position must show x of 1 or 2.
        FreeLookCam.only.transform.eulerAngles = new Vector3(0, 90, 0);
        Input("stick 0 1");
        Frames(30);
        Input("stick 0 0");
        Frames(3);
        Assert.True(me.transform.position.x > 2 && Mathf.Abs(me.transform.position.z) < 1);
        Assert.Contains(Got(2, 0), f => f.text.Contains("\"pos\":{\"x\":1") || f.text.Contains("\"pos\":{\"x\":2"));

        // Holding E sets Hold and the Aim IK status; releasing it clears Hold.
        Input("hold E");
        Frames(2);
        Assert.True(me.Hold && me.playerIK.KStatus == IKStatus.Aim);
        Input("release E");
        Frames(2);
        Assert.False(me.Hold);

        Input("press JumpButton");
        // GamePlayer looks for the ground only after a vertical move within a frame, so OnAir
        // follows on a frame with two physics steps.
        Assert.True(Until(() => me.OnAir, 1));
        Assert.True(me.transform.position.y > 0.1f);
        Input("unpress JumpButton");
        Assert.True(Until(() => !me.OnAir, 3));

        // After 45 still frames, the next 45 must add no kind-2 updates.
        Frames(45);
        int sent = Got(2, 0).Length;
        Frames(45);
        Assert.Equal(sent, Got(2, 0).Length);
    });
}
