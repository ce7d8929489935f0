/*
 * Unit tests for the wire layer without a running scene. They cover packet framing with the shared
 * key, nested kinds and login packets, reading stats flags by bit index, timetag ordering in
 * SortBuff, and the ChaCha20 round trip.
 */
using System.Linq;
using System.Text;
using MyCode;
using Xunit;

/// <summary>The rules the network jobs rest on: framing, bit flags, ordering and the cipher.</summary>
public class WireTests
{
    /// <summary>
    /// One random 32-byte key shared by this class's tests.
    /// </summary>
    static readonly byte[] Key = Tool.RandomBytes(32);

    [Fact]
    public void FramingRoundTripsAndRefusesChangedOrCutPackets()
    {
        byte[] payload = Encoding.UTF8.GetBytes("{\"MoneyCount\":500}");
        // Kind 1 is wrapped in kind 6 and then framed with the key, and unwrapping peels the
        // layers in reverse.
        byte[] packet = Tool.WarpDataWlenedcypedckced(Tool.WarpKind(6, Tool.WarpKind(1, payload)), Key);

        Assert.True(Tool.UnWarpDataWlenedcypedckced(packet, Key, out byte[] plain));
        Assert.Equal(6, Tool.UnWarpKind(plain, out byte[] inner));
        Assert.Equal(1, Tool.UnWarpKind(inner, out byte[] json));
        Assert.Equal(payload, json);

        byte[] changed = (byte[])packet.Clone();
        // Flipping one bit at offset 15, cutting off three bytes, and using another key must each
        // fail the check.
        changed[15] ^= 1;
        Assert.False(Tool.UnWarpDataWlenedcypedckced(changed, Key, out _));
        Assert.False(Tool.UnWarpDataWlenedcypedckced(packet.Take(packet.Length - 3).ToArray(), Key, out _));
        Assert.False(Tool.UnWarpDataWlenedcypedckced(packet, Tool.RandomBytes(32), out _));

        // A login packet starts with its two header bytes. Unwrapping drops a trailing extra byte
        // and returns the payload with its two zero bytes.
        byte[] login = Tool.WarpDatatoLoginPkg(0xfc, 7, true, payload.Concat(new byte[] { 0, 0 }).ToArray());
        Assert.Equal(new byte[] { 0xfc, 7 }, login.Take(2));
        Assert.Equal(payload.Concat(new byte[] { 0, 0 }), Tool.UnWarpLoginPkgToData(login.Concat(new byte[] { 9 }).ToArray(), true));
    }

    [Fact]
    public void GetBitReadsBackTheStatsFlagsFromTheTop()
    {
        var player = new PStatsCol { spawn = true, hold = true, incar = true };
        byte p = player.Getbyte();
        // Index 0 is the top bit, so spawn, hold and incar read back at indexes 0, 3 and 6.
        Assert.Equal(new[] { true, false, false, true, false, false, true, false }, Enumerable.Range(0, 8).Select(i => Tool.GetBit(p, i)));
        Assert.True(Tool.GetBit(player.Getbyte(true, false), 1));
        Assert.False(Tool.GetBit(player.Getbyte(true, false), 0));

        var car = new CStatsCol { spawn = true, engineOn = true, handbrake = true };
        var read = new CStatsCol();
        read.Set(car.Getbyte());
        Assert.Equal(car, read);
        // The fast-apply flag is the lowest bit, read back as bit 7.
        Assert.True(Tool.GetBit((byte)(car.Getbyte() | 1), 7));
        Assert.False(Tool.GetBit(car.Getbyte(), 7));
    }

    [Fact]
    public void SortBuffHandsBackInTimetagOrder()
    {
        var buff = new SortBuff<PlayerUpdate>();
        foreach (float t in new[] { 2f, 0.5f, 1.25f })
            buff.Add(new PlayerUpdate { Timetag = t });
        // BuffTime is the newest timetag minus the oldest: 2 - 0.5 = 1.5. After 0.5 is taken it is
        // 2 - 1.25 = 0.75, and it is 0 with one entry left.
        Assert.Equal(1.5f, buff.BuffTime);
        Assert.True(buff.TryGet(out var first));
        Assert.Equal(0.5f, first.Timetag);
        Assert.Equal(0.75f, buff.BuffTime);
        buff.TryGet(out _);
        Assert.Equal(0f, buff.BuffTime);
        buff.TryGet(out _);
        Assert.False(buff.TryGet(out _));
    }

    [Fact]
    public void ChachaRoundTripsWithAFreshNonce()
    {
        byte[] text = Encoding.UTF8.GetBytes("session");
        // Two encryptions of the same text differ, yet both decrypt to it. A wrong key does not
        // give the text back.
        byte[] a = Chacha20.ChaChaCyp(text, Key), b = Chacha20.ChaChaCyp(text, Key);
        Assert.NotEqual(a, b);
        Assert.Equal(text, Chacha20.ChaChaUnCyp(a, Key));
        Assert.Equal(text, Chacha20.ChaChaUnCyp(b, Key));
        Assert.NotEqual(text, Chacha20.ChaChaUnCyp(a, Tool.RandomBytes(32)));
    }
}
