/*
 * UI mode enum plus stage data: a url and per-dancer animation ids and fixed times.
 */
using System.Collections.Generic;
namespace MyCode
{
    public enum UIType : byte
    {
        onlybroad,
        selectSkin,
        move,
    }
}
public struct SingleStackInfo
{
    public uint dancerid;
    public uint animid;
    public float animfixtime;
}
public struct stage
{
    public string url;
    public Dictionary<uint, SingleStackInfo> stacks;
}
