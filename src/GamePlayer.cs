/*
 * Drives one networked player avatar: it sends the local player's state as PlayerUpdate packages
 * and replays received ones for remote players. OnRecive applies car seat, skin and material at
 * once, buffers packages from other players, and measures arrival jitter into MaxShockWindow. Each
 * FixedUpdate takes the next buffered package once the current block's scaled time runs out;
 * EnterBlock turns it into a start/end pair that FixedUpdate and Update interpolate. The flag
 * properties keep StatsCol, AnimPlay, PlayerIK, physics and camera in step, and SetStats feeds
 * them from the packed byte that PStatsCol.Getbyte builds.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MyCode
{
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(AnimPlay))]
    [RequireComponent(typeof(PlayerIK))]
    public class GamePlayer : MonoBehaviour
    {
        #region 属性
        public float SettingMoveSpeed = 1.25f;
        public float inputmovespeed;
        public PlayerIK playerIK
        {
            get
            {
                if(iK == null) iK = GetComponent<PlayerIK>();
                return iK;
            }
        }
        public Transform Head;
        GameObject hair, eyebrow;
        PlayerIK iK;
        Vector3 hitlocalpo;
        /// <summary>
        /// The setter converts the local point to world space with the current transform, so the IK
        /// look target follows wherever the body stands when it is set.
        /// </summary>
        public Vector3 HitAimLocalPos
        {
            get
            {
                return hitlocalpo;
            }

            set
            {
                hitlocalpo = value;
                playerIK.reciveWorldlook = transform.TransformPoint(value);
            }
        }
        AnimPlay animPlay;
        public AnimPlay AnimPlay
        {
            get
            {
                if (animPlay == null)
                {
                    animPlay = GetComponent<AnimPlay>();
                    return animPlay;
                }
                else
                {
                    return animPlay;
                }
            }
            set
            {
                animPlay = value;
            }
        }
        CapsuleCollider capsuleCollider;
        public CapsuleCollider CapsuleCollider
        {
            get
            {
                if(capsuleCollider == null)
                {
                    capsuleCollider = GetComponent<CapsuleCollider>();
                    return capsuleCollider;
                }
                else
                {
                    return capsuleCollider;
                }
            }
            set
            {
                capsuleCollider = value;
            }
        }
        Rigidbody rigidbody;
        public Rigidbody Rigidbody
        {
            get
            {
                if (rigidbody == null)
                {
                    rigidbody = GetComponent<Rigidbody>();
                    return rigidbody;
                }
                else
                {
                    return rigidbody;
                }
            }
            set
            {
                rigidbody = value;
            }
        }
        PlayerController3 playerController;
        public bool IsCon
        {
            get
            {
                return  StatsCol.incon;
            }
            set
            {
                StatsCol.incon = value;
                if (value)
                {
                    // Reuses an existing PlayerController3 before adding one, so repeated true
                    // writes never stack controllers, and enables it again.
                    if (playerController == null) playerController = gameObject.GetComponent<PlayerController3>();
                    if (playerController == null) playerController = gameObject.AddComponent<PlayerController3>();
                    playerController.enabled = true;
                }
                else
                {
                    if (playerController != null) playerController.enabled = false;
                }
            }
        }
        public SkinnedMeshRenderer mineskmeshrender;
        public Mesh skmesh
        {
            set
            {
                mineskmeshrender.sharedMesh = value;
            }
        }
        public Material Mat
        {
            set
            {
                mineskmeshrender.material = value;
            }
        }
        public float Timetag
        {
            get
            {
                return Time.time;
            }
        }
        private uint skinid = 998;
        public uint SkinID
        {
            get => skinid;
            set
            {
                // An unknown id logs and returns before anything is destroyed, so the previous
                // skin stays in place.
                if (!HasIndex(ResqManager.only.skinlistAll, value))
                {
                    Debug.LogError("No Exist SkinID:" + value);
                    return;
                }
                // The old hair and eyebrow objects are destroyed before the new ones are
                // instantiated under Head, so skin changes don't pile up attachments.
                Destroy(hair);
                Destroy(eyebrow);
                skinid = value;
                Debug.Log($"{gameObject.name}setskin{value}");
                SkinAll SA = ResqManager.only.skinlistAll[(int)value];
                if (SA.skmesh != null)
                    skmesh = SA.skmesh;
                else
                    Debug.LogError("No Exist SkinID:" + value);
                if (SA.hair != null)
                    hair = Instantiate(SA.hair, Head);
                if (SA.eyebrow != null)
                    eyebrow = Instantiate(SA.eyebrow, Head);
            }
        }
        public uint Gid;
        private uint matid;
        public uint MatID
        {
            get => matid;
            set
            {
                if (!HasIndex(ResqManager.only.MatList, value))
                {
                    Debug.LogError("No Exist MatID:" + value);
                    return;
                }
                matid = value;
                Mat = ResqManager.only.MatList[(int)value];
            }
        }
        /// <summary>
        /// False for a null list; the uint index needs no negative check.
        /// </summary>
        private static bool HasIndex<T>(ICollection<T> list, uint index)
        {
            return list != null && index < (uint)list.Count;
        }
        public Transform HandR;
        GameObject handgun;
        GameObject currenthandgun
        {
            get
            {
                return handgun;
            }
            // Also hands the new object's transform to PlayerIK as the held item.
            set
            {
                handgun = value;
                playerIK.currentHandThing = value.transform;
            }
        }
        private uint weaponid;
        public uint WeaponId
        {
            get => weaponid;
            set
            {
                // Writing the current id again returns early, so repeated packages don't
                // re-instantiate the hand model.
                if (value == weaponid) return;
                weaponid = value;
                switch (value)
                {
                    case 1:
                        AnimPlay.Weapontype = value;
                        ItemInfo ii;
                        if (Configer.only.ItemsConfig.TryGetValue(value, out ii))
                        {
                            if (currenthandgun != null)
                                Destroy(currenthandgun);
                            currenthandgun = Instantiate(ii.model, HandR);
                            currenthandgun.transform.localPosition = ii.handpos;
                            currenthandgun.transform.localRotation = Quaternion.Euler(ii.handrot);
                        }
                        break;
                    case 2:
                        AnimPlay.Weapontype = value;
                        ItemInfo ii2;
                        if (Configer.only.ItemsConfig.TryGetValue(value, out ii2))
                        {
                            if (currenthandgun != null)
                                Destroy(currenthandgun);
                            Debug.Log("wpid:" + ii2.model.name);
                            currenthandgun = Instantiate(ii2.model, HandR);
                            currenthandgun.transform.localPosition = ii2.handpos;
                            currenthandgun.transform.localRotation = Quaternion.Euler(ii2.handrot);
                        }
                        break;
                    // Ids other than 1 and 2, including 0, remove the hand model and set no new
                    // one.
                    default:
                        AnimPlay.Weapontype = value;
                        if (currenthandgun != null)
                            Destroy(currenthandgun);
                        break;
                }
            }
        }
        public PStatsCol StatsCol;
        public bool Crouch
        {
            get => StatsCol.crouch;
            set
            {
                StatsCol.crouch = value;
                AnimPlay.Crouch = value;
            }
        }
        /// <summary>
        /// Holding switches IK into Aim mode; releasing it goes back to Look.
        /// </summary>
        public bool Hold
        {
            get => StatsCol.hold;
            set
            {
                if (value)
                    playerIK.KStatus = IKStatus.Aim;
                else
                    playerIK.KStatus = IKStatus.Look;
                StatsCol.hold = value;
                AnimPlay.Hold = value;
            }
        }
        public bool Reload
        {
            get => StatsCol.reload;
            set
            {
                StatsCol.reload = value;
                AnimPlay.Reload = value;
            }
        }
        public bool Fire
        {
            get => StatsCol.fire;
            set => StatsCol.fire = value;
        }

        public bool InCar
        {
            get => StatsCol.incar;
            set
            {
                StatsCol.incar = value;
                AnimPlay.InCar = value;
                // While seated the body is kinematic with its collider and collision detection
                // off; leaving unparents it and sets interpolation to Extrapolate for a controlled
                // player or Interpolate for a remote one.
                if (value)
                    Rigidbody.interpolation = RigidbodyInterpolation.None;
                else
                {
                    transform.parent = null;
                    if (IsCon)
                        Rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
                    else
                        Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                }
                Rigidbody.isKinematic = value;
                CapsuleCollider.enabled = !value;
                Rigidbody.detectCollisions = !value;
                // The camera moves only for the local player's own avatar: it targets the car with
                // pivot height 1 when seated, and itself with height 2 when not.
                if (NetNew.gid == Gid)
                {
                    if (value)
                    {
                        FreeLookCam.only.Target = CurrentDoor.CarMain.transform;
                        FreeLookCam.only.m_Pivot.localPosition = new Vector3(FreeLookCam.only.m_Pivot.localPosition.x, 1, FreeLookCam.only.m_Pivot.localPosition.z);
                        
                    }
                    else
                    {
                        FreeLookCam.only.Target = transform;
                        FreeLookCam.only.m_Pivot.localPosition = new Vector3(FreeLookCam.only.m_Pivot.localPosition.x, 2, FreeLookCam.only.m_Pivot.localPosition.z);
                        
                    }
                }
            } 
        }
        private bool onair;
        public bool OnAir
        {
            get => onair;
            set
            {
                onair = value;
                AnimPlay.Jump = value;
            }
        }
        /// <summary>
        /// Position saved in LateUpdate; FixedUpdate compares it to spot vertical movement.
        /// </summary>
        private Vector3 lastpos;

        public CarDoor CurrentDoor;
        //------------------------------------------
        public float stratBlockDataTime;
        /// <summary>
        /// Time.time when the current interpolation block began; each interpolation factor counts
        /// from here.
        /// </summary>
        public float stratBlockSysTime;
        /// <summary>
        /// Start and end packages of the current block; EnterBlock moves the old end into start.
        /// </summary>
        PlayerUpdate startinfo;
        public PlayerUpdate endinfo;
        /// <summary>
        /// 抗抖动参数
        /// </summary>
        public float scalblock;

        /// <summary>
        /// Package time span of the current block. EnterBlock clamps it to 0 to 1, and the played
        /// length is this times scalblock.
        /// </summary>
        public float blockLengthTime;

        /// <summary>
        /// Holds received packages from other players until FixedUpdate takes them.
        /// </summary>
        private SortBuff<PlayerUpdate> reciveSortBuff = new SortBuff<PlayerUpdate>();

        public Vector2 startmovevh;
        public Vector2 endmovevh;

        public float ShowBuffTime;

        private float lastPkgtime;
        private float lastNetRecivetime;

        /// <summary>
        /// How much later than its package time the last package arrived.
        /// </summary>
        public float thisNetShock;
        /// <summary>
        /// Largest lateness OnRecive has seen, capped by CrazySpeedLimit. FixedUpdate speeds
        /// playback once the buffer holds more than this.
        /// </summary>
        public float MaxShockWindow;

        private const float CrazySpeedLimit = 1.5f;
        #endregion
        #region 功能Methord
        public void SetHeadText(string str)
        {
            HeadTextManager.SetHeadText(this,str);
        }
        /// <summary>
        /// Works only when HeadTextManager shows lock icons; IsLock is updated only when the icon
        /// is shown.
        /// </summary>
        public void SetLookIcon(bool show,bool islock)
        {
            if (HeadTextManager.only.ShowLockIcon)
            {
                HeadText headText;
                if (HeadTextManager.GetHeadText(this, out headText))
                {
                    if (show)
                    {
                        headText.EnableLockIcon = show;
                        headText.IsLock = islock;
                    }
                    else
                    {
                        headText.EnableLockIcon = show;
                    }
                }
                else
                    Debug.LogError("SetLookIcon ERROR,PlayerID:" + Gid);
            }
        }
        void Update()
        {
            // Remote players on foot get only their yaw eased with LerpAngle, which takes the
            // short way round, from start to end rotation over the scaled block.
            if (!IsCon && !InCar)
            {
                if (blockLengthTime != 0)
                    transform.eulerAngles = new Vector3(0, Mathf.LerpAngle(startinfo.rot.y, endinfo.rot.y, (Time.time - stratBlockSysTime) / (blockLengthTime * scalblock)), 0);
                else
                    transform.eulerAngles = endinfo.rot;
            }
            // When aiming, each axis whose target is 0 snaps to 0 at once and the others ease.
            // Otherwise only the forward value eases.
            if (Hold)
            {
                if (endmovevh.y == 0)
                    AnimPlay.MoveV = 0;
                else
                    AnimPlay.MoveV = Mathf.Lerp(startmovevh.y, endmovevh.y, (Time.time - stratBlockSysTime) / (blockLengthTime * scalblock));
                if (endmovevh.x == 0)
                    AnimPlay.MoveH = 0;
                else
                    AnimPlay.MoveH = Mathf.Lerp(startmovevh.x, endmovevh.x, (Time.time - stratBlockSysTime) / (blockLengthTime * scalblock));
            }
            else
            {
                AnimPlay.MoveV = Mathf.Lerp(startmovevh.y, endmovevh.y, (Time.time - stratBlockSysTime) / (blockLengthTime * scalblock));
            }

        }
        /// <summary>
        /// Registers for a head text at wake and removes it on destroy.
        /// </summary>
        private void Awake()
        {
            HeadTextManager.AddHeadText(this);
        }
        private void OnDestroy()
        {
            HeadTextManager.RemoveHeadText(this);
        }
        private void LateUpdate()
        {
            lastpos = transform.position;
        }


        private void FixedUpdate()
        {
            ShowBuffTime = reciveSortBuff.BuffTime;
            // Speeds playback when the buffer holds more than the jitter window. Example: BuffTime
            // 0.5 and window 0.3 give deltaop 0.2, so scalblock = 0.1 / 0.3 ≈ 0.33 and blocks play
            // in about a third of their time. Otherwise blocks play at full length.
            float deltaop = ShowBuffTime-MaxShockWindow;
            if (deltaop >= 0)
                scalblock = 0.1f / (0.1f + deltaop);
            else if(deltaop<0)
            {
                scalblock = 1f;
            }

            // Takes the next package only after the current block's scaled time has passed, so
            // blocks play back to back.
            if (Time.time - stratBlockSysTime > blockLengthTime * scalblock)
            {
                PlayerUpdate Buff;
                if (Trytake(out Buff))
                    EnterBlock(Buff);
            }
            else
            {
                // Remote players on foot are placed by MovePosition along the block; a zero-length
                // block goes straight to the end position.
                if (!IsCon&&!InCar)
                {
                    if (blockLengthTime != 0)
                        Rigidbody.MovePosition(Vector3.Lerp(startinfo.pos, endinfo.pos, (Time.time - stratBlockSysTime) / (blockLengthTime * scalblock)));
                    else
                        Rigidbody.MovePosition(endinfo.pos);
                }
            }
            // Velocity is cleared because position comes from input or MovePosition; a controlled
            // player keeps vertical speed so gravity still acts.
            if (IsCon)
            {
                Rigidbody.velocity = new Vector3(0, Rigidbody.velocity.y, 0);
            }
            else
                Rigidbody.velocity = Vector3.zero;
            // The ground check runs while airborne on foot, or when height changed by more than
            // 0.01 since the last LateUpdate. The ray starts 1 unit above the feet and reaches
            // 1.1, so ground within 0.1 below the feet counts as landed.
            if ((!InCar&& OnAir)|| Mathf.Abs(lastpos.y- transform.position.y)>1*0.01)
            {
                if (Physics.Raycast(transform.position + Vector3.up, -transform.up, 1.1f))
                    OnAir = false;
                else
                    OnAir = true;
            }
        }
        /// <summary>
        /// Packs the local player's state stamped with Time.time and NetNew.gid. Without a car door
        /// it sends car id 999 and seat 255.
        /// </summary>
        public PlayerUpdate GetStatsPkg()
        {
            byte siteid;
            uint carid;
            if (CurrentDoor != null)
            {
                carid = CurrentDoor.CarMain.CarID;
                siteid = CurrentDoor.doorid;
            }
            else
            {
                siteid = 255;
                carid = 999;
            }
            return new PlayerUpdate(Timetag, NetNew.gid, SkinID, MatID, WeaponId, StatsCol.Getbyte(), HitAimLocalPos, transform.position, transform.eulerAngles, carid, siteid);


        }
        public void SetStats(byte stats)
        {
            // While already seated, a byte that also says in-car is ignored as a whole, so none of
            // the other flags change during the ride.
            if (!InCar || !Tool.GetBit(stats, 6))
            {
                // Bits 0 to 6 are read from the top, in the order PStatsCol.Getbyte writes them
                // (0x80 down).
                StatsCol.spawn = Tool.GetBit(stats, 0);
                IsCon = Tool.GetBit(stats, 1);
                if (IsCon == false && Gid == NetNew.gid)
                {
                    Debug.LogError("IsCon Error");
                }
                Crouch = Tool.GetBit(stats, 2);
                Hold = Tool.GetBit(stats, 3);
                Reload = Tool.GetBit(stats, 4);
                Fire = Tool.GetBit(stats, 5);
                InCar = Tool.GetBit(stats, 6);
            }
        }
        /// <summary>
        /// Called by EnterBlock before blockLengthTime is clamped to 1, so speeds here use the
        /// unclamped span.
        /// </summary>
        public void SetFreame(PlayerUpdate stats)
        {
            WeaponId = stats.WeaponID;
            // Sets move speed scale by weapon: with the default 1.25, ids 0 and 1 give 5 and id 2
            // gives 2.5. Other ids keep the previous value.
            switch(WeaponId)
            {
               case 0 :
                    inputmovespeed = SettingMoveSpeed * 4;
                    break;
                case 1:
                    inputmovespeed = SettingMoveSpeed * 4;
                    break;
                case 2:
                    inputmovespeed = SettingMoveSpeed * 2;
                    break;
            }
                

            SetStats(stats.Stats);
            // Remote players on foot jump to the block's start so interpolation begins there.
            if (!InCar&& !IsCon)
            Rigidbody.MovePosition(startinfo.pos);
            // The previous target becomes the new start, so animation eases from where it left
            // off.
            startmovevh = endmovevh;

            if (Hold)
            {
                // EnterBlock makes the block zero-length for an instant apply (bit 7) or a reload
                // change: both ends get the same value, so no easing.
                if (blockLengthTime == 0) 
                {
                    endmovevh.y = startmovevh.y = Vector3.Dot(transform.forward, endinfo.pos - startinfo.pos)*20;
                    endmovevh.x = startmovevh.x = Vector3.Dot(transform.right, endinfo.pos - startinfo.pos) * 20;
                }
                else
                {
                    // Dividing by blockLengthTime gives speed.
                    endmovevh.y = 20 * Vector3.Dot(transform.forward, endinfo.pos - startinfo.pos) / blockLengthTime / inputmovespeed;
                    endmovevh.x = 20 * Vector3.Dot(transform.right, endinfo.pos - startinfo.pos) / blockLengthTime / inputmovespeed;
                }
            }
            else
            {
                if (blockLengthTime == 0)
                {
                    endmovevh.y = startmovevh.y = 0;
                    return;
                }
                else
                    endmovevh.y = 2 * ((endinfo.pos - startinfo.pos).magnitude / blockLengthTime) / inputmovespeed;
            }
        }
        private void EnterBlock(PlayerUpdate newmsg)
        {
            // Packages with time tag 0 are dropped.
            if (newmsg.Timetag == 0) return;
            HitAimLocalPos = newmsg.aim;
            // The first package seen starts and ends its own block, so it applies at once with
            // zero length.
            if (endinfo.Timetag == 0)
                startinfo = newmsg;
            else
                startinfo = endinfo;
            endinfo = newmsg;
            stratBlockDataTime = startinfo.Timetag;
            stratBlockSysTime = Time.time;

            // Bit 7 set, or a change in the reload bit, makes start and end share a time tag, so
            // the block applies instantly.
            if (Tool.GetBit(newmsg.Stats, 7) || Tool.GetBit(startinfo.Stats, 4) != Tool.GetBit(newmsg.Stats, 4))
            {
                startinfo.Timetag = endinfo.Timetag;
                Debug.Log("fastapply");
            }
                
            // Example: tags 10.0 and 10.2 give a 0.2 block. An out-of-order package gives a
            // negative span, clamped to 0.
            blockLengthTime = endinfo.Timetag - startinfo.Timetag;
            if (blockLengthTime < 0)
                blockLengthTime = 0;
            SetFreame(newmsg);
            if (blockLengthTime > 1)
                blockLengthTime = 1;
        }
        #endregion
        //-------------------
        #region NetReps
        public void OnRecive(PlayerUpdate msg)
        {
            // Every package first applies car, skin and material at once. Only other players'
            // packages are buffered, because ApplyConfigFast returns false for the local id.
            if (ApplyConfigFast(msg))
                reciveSortBuff.Add(msg);

            // On the first package both references start at the current values, so the first
            // lateness is 0.
            if (lastPkgtime == 0)
                lastPkgtime = msg.Timetag;
            if (lastNetRecivetime == 0)
                lastNetRecivetime = Time.time;
            // Lateness is real time between arrivals minus package time between them. Example:
            // packages tagged 0.1 apart arriving 0.4 apart give 0.3.
            float DataGo = msg.Timetag - lastPkgtime;
            float TimeFly = Time.time - lastNetRecivetime;
            thisNetShock = TimeFly - DataGo;
            if (thisNetShock > 0)
            {
                if (thisNetShock > MaxShockWindow)
                {
                    MaxShockWindow = thisNetShock;
                    if (MaxShockWindow > CrazySpeedLimit)
                        MaxShockWindow = CrazySpeedLimit;
                }
            }
            lastPkgtime = msg.Timetag;
            lastNetRecivetime = Time.time;
        }
       
        /// <summary>
        /// A car id found in ManagerGame.CarList seats the player at that door. A different car
        /// than the current one kicks them from the old door first, and the same car leaves the
        /// seat alone. An unknown car id leaves any current seat.
        /// </summary>
        private  bool ApplyConfigFast(PlayerUpdate msg)
        {
            GameCar carinfo;
            if (ManagerGame.CarList.TryGetValue(msg.Carid, out carinfo))
            {
                CarDoor doorinfo;
                if (carinfo.doorsDic.TryGetValue(msg.siteid, out doorinfo))
                {
                    if (CurrentDoor != null)
                    {
                        if (CurrentDoor.CarID != carinfo.CarID)
                        {
                            Debug.Log("ApplyCarDoor:" + JsonUtility.ToJson(msg));
                            CurrentDoor.CarMain.Kickdoor(this, CurrentDoor.doorid);
                            doorinfo.CarMain.Enterdoor(doorinfo, this);
                        }
                    }
                    else
                        doorinfo.CarMain.Enterdoor(doorinfo, this);
                }
                else
                {
                    Debug.LogError("Site不存在.");
                }
            }
            else
            {
                if (CurrentDoor != null)
                {
                    CurrentDoor.CarMain.Kickdoor(this, CurrentDoor.doorid);
                }
            }
            if (SkinID != msg.SkinID)
                SkinID = msg.SkinID;
            if (MatID != msg.MatID)
                MatID = msg.MatID;
            if (msg.PlayerId == NetNew.gid)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Refreshes ShowBuffTime after the take, so the shown value matches the buffer.
        /// </summary>
        public bool Trytake( out PlayerUpdate outpkg)
        {
            bool result = reciveSortBuff.TryGet(out outpkg);
            ShowBuffTime = reciveSortBuff.BuffTime;
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Mirrors the avatar's flags, and packs them into the byte that SetStats reads back.
    /// </summary>
    public struct PStatsCol
    {
        public bool spawn, incon, crouch, hold, reload, fire, incar;
        /// <summary>
        /// Packs the seven flags from 0x80 down to 0x02; 0x01 is left clear. Example: incon and
        /// hold give 0x40 | 0x10 = 0x50.
        /// </summary>
        public byte Getbyte()
        {
            byte outb = 0x00;
            if (spawn)
                outb = (byte)(outb | 0x80);
            else
                outb = (byte)(outb & 0x7F);
            if (incon)
                outb = (byte)(outb | 0x40);
            else
                outb = (byte)(outb & 0xBF);
            if (crouch)
                outb = (byte)(outb | 0x20);
            else
                outb = (byte)(outb & 0xDF);
            if (hold)
                outb = (byte)(outb | 0x10);
            else
                outb = (byte)(outb & 0xEF);
            if (reload)
                outb = (byte)(outb | 0x08);
            else
                outb = (byte)(outb & 0xF7);
            if (fire)
                outb = (byte)(outb | 0x04);
            else
                outb = (byte)(outb & 0xFB);
            if (incar)
                outb = (byte)(outb | 0x02);
            else
                outb = (byte)(outb & 0xFD);

            return outb;
        }
        /// <summary>
        /// Same layout, with spawn and incon taken from the arguments.
        /// </summary>
        public byte Getbyte(bool _iscon,bool _isspawn)
        {
            byte outb = 0x00;
            if (_isspawn)
                outb = (byte)(outb | 0x80);
            else
                outb = (byte)(outb & 0x7F);
            if (_iscon)
                outb = (byte)(outb | 0x40);
            else
                outb = (byte)(outb & 0xBF);
            if (crouch)
                outb = (byte)(outb | 0x20);
            else
                outb = (byte)(outb & 0xDF);
            if (hold)
                outb = (byte)(outb | 0x10);
            else
                outb = (byte)(outb & 0xEF);
            if (reload)
                outb = (byte)(outb | 0x08);
            else
                outb = (byte)(outb & 0xF7);
            if (fire)
                outb = (byte)(outb | 0x04);
            else
                outb = (byte)(outb & 0xFB);
            if (incar)
                outb = (byte)(outb | 0x02);
            else
                outb = (byte)(outb & 0xFD);

            return outb;
        }

    }
}
