using UnityEngine;

namespace MyCode
{
    /// <summary>
    /// A player's frame: Stats holds the PStatsCol flags, Carid and siteid the seat (999 and 255
    /// for none).
    /// </summary>
    public struct PlayerUpdate : Itimepkg
    {
        public float Timetag { get; set; }
        public uint PlayerId;
        public uint SkinID;
        public uint MatID;
        public uint WeaponID;
        public byte Stats;
        public Vector3 aim;
        public Vector3 pos;
        public Vector3 rot;
        public uint Carid;
        public byte siteid;

        public PlayerUpdate(float timetag, uint playerId, uint skinID, uint matID, uint weaponID, byte stats, Vector3 _aim, Vector3 _pos, Vector3 _rot, uint carid, byte _siteid)
        {
            Timetag = timetag;
            PlayerId = playerId;
            SkinID = skinID;
            MatID = matID;
            WeaponID = weaponID;
            Stats = stats;
            aim = _aim;
            pos = _pos;
            rot = _rot;
            Carid = carid;
            siteid = _siteid;
        }
    }

    /// <summary>
    /// A car's frame: Stats holds the CStatsCol flags.
    /// </summary>
    public struct CarUpdate : Itimepkg
    {
        public float Timetag { get; set; }
        public uint CarID;
        public uint TypeID;
        public byte Stats;
        public float Steering;
        public Vector3 Pos;
        public Vector3 rot;
        public Vector3 Vel;
        public Vector3 Avel;

        public CarUpdate(float timetag, uint carID, uint typeID, byte stats, float steering, Vector3 pos, Vector3 _rot, Vector3 vel, Vector3 avel)
        {
            Timetag = timetag;
            CarID = carID;
            TypeID = typeID;
            Stats = stats;
            Steering = steering;
            Pos = pos;
            rot = _rot;
            Vel = vel;
            Avel = avel;
        }
    }

    /// <summary>
    /// The station a car's radio plays; a url that is not a URL stops it.
    /// </summary>
    public struct CarRadio
    {
        public uint carid;
        public string url;
        public string name;
    }

    public struct SetMoney
    {
        public int MoneyCount;
    }

    /// <summary>
    /// Asks the server to seat the player at a door (isenter) or to let it out.
    /// </summary>
    public struct ReqEnterCar
    {
        public uint CarID;
        public byte doorid;
        public bool isenter;
        public Vector3 pos;

        public ReqEnterCar(uint carID, byte _doorid, bool _isenter, Vector3 _pos)
        {
            CarID = carID;
            doorid = _doorid;
            isenter = _isenter;
            pos = _pos;
        }
    }

    /// <summary>
    /// A purchase or ad reward to confirm; pdtID "0" is the ad reward.
    /// </summary>
    public struct PurchReback
    {
        public string pdtID;
        public string pdtToken;
    }
}
