/*
 * Plain data shapes for the rest of the program. They cover client connection stages, inventory
 * and item records, skin pieces, where configuration is read from, and the IK modes GamePlayer
 * switches between.
 */
using Sirenix.Serialization;
using UnityEngine;
namespace MyCode
{
    public enum CStatusenum : byte
    {
        connected,
        reqshake,
        waitcyp,
        waitcheckserver,
        waitlogincomfirm,
        tryconnect,
        stop,
    }
    public struct BagItem
    {
        public uint id;
        public uint prop;
    }
    /// <summary>
    /// GamePlayer.WeaponId instantiates model under the right hand, then applies handpos as local
    /// position and handrot as Euler angles.
    /// </summary>
    public struct ItemInfo
    {
        public uint id;
        public Sprite image;
        public uint handtype;
        public GameObject model;
        public Vector3 handpos;
        public Vector3 handrot;
    }
    public struct SkinInfo
    {
        public bool Lock;
        public int Price;
    }

    public struct SkinAll
    {
        public Mesh skmesh;
        public GameObject hair;
        public GameObject eyebrow;
    }

    public enum ConfigWhere
    {
        Editer,
        File,
    }
}
public enum IKStatus
{
    None,
    Look,
    Aim,
}
