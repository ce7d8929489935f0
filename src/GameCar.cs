/*
 * Drives one networked car: it seats and unseats players through its doors, turns local joystick
 * input into drivetrain input when the local player drives, and streams or replays state snapshots
 * over the network. A car under local control sends CarUpdate snapshots from FixedUpdate through
 * SendFrame. A remote car receives them in OnRecive and queues them in a sorted buffer, and
 * FixedUpdate pulls them one by one into EnterBlock, which starts an interpolation block between
 * two snapshots. The car's flags live in the cStatsCol struct, which both paths read and write.
 * Jitter measured in OnRecive shortens blocks when the buffer backs up.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using Utf8Json;

namespace MyCode
{
    [RequireComponent(typeof(SCC_Drivetrain), typeof(SCC_Audio))]
    public class GameCar : MonoBehaviour
    {
        public AudioSource aSource;
        CarRadio radio;
        /// <summary>
        /// Time of the last snapshot sent; together with NetNew.SendRate it limits how often
        /// FixedUpdate calls SendFrame.
        /// </summary>
        float lastSendTime;
        Rigidbody rigidbody;
        SCC_Drivetrain drivetrain;
        public uint CarID;
        public uint TypeID;
        public CStatsCol cStatsCol;
        public GameObject lerptraget;

        /// <summary>
        /// Doors keyed by doorid, filled in Awake; door 0 decides who may drive, as CanDrive shows.
        /// </summary>
        public Dictionary<byte, CarDoor> doorsDic = new Dictionary<byte, CarDoor>();
        /// <summary>
        /// Holds received snapshots for a car not under local control; Trytake takes them out in
        /// order.
        /// </summary>
        SortBuff<CarUpdate> reciveSortBuff = new SortBuff<CarUpdate>();

        /// <summary>
        /// Last snapshot built by SendFrame; its position is compared with the current one to tell
        /// whether the car moved since the previous send.
        /// </summary>
        CarUpdate lastupdate;
        /// <summary>
        /// Set once an unchanged position has been reported, so stationary frames send nothing
        /// until the car moves again.
        /// </summary>
        public bool SleepMode = false;

        public CarRadio CarRadio
        {
            get
            {
                return radio;
            }

            // Stores the station first, then touches the shared stream only when the local player
            // is seated in this car. A valid URL restarts the stream only if the URL changed, then
            // plays it and announces the station in Chinese and English; any other URL stops the
            // stream. Each failed check only logs an error, so a station for another car is stored
            // but not played.
            set
            {
                radio = value;
                if (ManagerGame.PlayerList.TryGetValue(NetNew.gid, out GamePlayer player))
                {
                    if (player.CurrentDoor != null)
                    {
                        if (player.CurrentDoor.CarMain.CarID == CarID)
                        {
                            if (Tool.IsURL(value.url))
                            {
                                if (value.url != ManagerGame.only.RudioStream.url)
                                {
                                    ManagerGame.only.RudioStream.Stop();
                                    ManagerGame.only.RudioStream.url = value.url;
                                }


                                ManagerGame.only.RudioStream.Play();
                                TextBroadManager.AddMessage("正在播放的电台名称:" + Tool.TextSetColor("green", value.name));
                                TextBroadManager.AddMessage("Current RadioStation Name:" + Tool.TextSetColor("green", value.name));
                            }
                            else
                            {
                                ManagerGame.only.RudioStream.Stop();
                            }
                        }
                        else
                        {
                            Debug.LogError("Carradio check in car:Our Player Not SiteInCar:" + CarID + "!");
                        }
                    }
                    else
                    {
                        Debug.LogError("Carradio check in car:Our Player Not InCar:" + CarID + "!");
                    }
                }
                else
                {
                    Debug.LogError("Carradio check in car:Our Player No Spawn!");
                }
            }
        }

        public Rigidbody Rigidbody
        {
            // Looks up the Rigidbody once and caches it; later calls reuse the cached reference
            // until the setter replaces it.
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

        private SCC_Drivetrain Drivetrain
        {
            get
            {
                if (drivetrain == null) drivetrain = GetComponent<SCC_Drivetrain>();

                return drivetrain;
            }

            set
            {
                drivetrain = value;
            }
        }


        /// <summary>
        /// True only when door 0 exists and the player seated there is the local player
        /// (NetNew.gid); no other seat grants driving.
        /// </summary>
        public bool CanDrive
        {
            get
            {
                if (doorsDic.TryGetValue(0, out CarDoor door))
                {
                    if (door.SitePlayer != null)
                    {
                        if (door.SitePlayer.Gid == NetNew.gid) return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Registers every child CarDoor by doorid; two doors with the same doorid make
        /// Dictionary.Add throw.
        /// </summary>
        void Awake()
        {
            CarDoor[] doors = GetComponentsInChildren<CarDoor>();
            foreach (CarDoor door in doors) this.doorsDic.Add(door.doorid, door);
        }

        /// <summary>
        /// Local game time in seconds, stamped on every outgoing snapshot; receivers subtract these
        /// stamps to size interpolation blocks.
        /// </summary>
        public float Timetag
        {
            get
            {
                return Time.time;
            }
        }

        public float Steering
        {
            get
            {
                return Drivetrain.inputSteering;
            }

            set
            {
                Drivetrain.inputSteering = value;
            }
        }

        public bool Spawn
        {
            get
            {
                return this.cStatsCol.spawn;
            }

            // Setting false removes the car from ManagerGame.CarList and destroys it, which in
            // turn runs OnDestroy and unseats its occupants.
            set
            {
                this.cStatsCol.spawn = value;
                if (!value)
                {
                    Debug.Log("car反出生" + CarID + "|" + value.ToString());
                    ManagerGame.CarList.Remove(CarID);
                    Destroy(this.gameObject);
                }
            }
        }



        public bool IsControl
        {
            get
            {
                return this.cStatsCol.incon;
            }

            set
            {
                this.cStatsCol.incon = value;
            }
        }

        public bool EngineOn
        {
            get
            {
                return this.cStatsCol.engineOn;
            }

            // Switching the engine off also sets the handbrake flag, which FixedUpdate turns into
            // full handbrake input while the car is controlled but not driven.
            set
            {
                if (!value) HandBrake = true;
                this.cStatsCol.engineOn = value;
            }
        }

        public bool DoorsLock
        {
            get
            {
                return this.cStatsCol.DoorLock;
            }

            set
            {
                this.cStatsCol.DoorLock = value;
            }
        }

        public bool Brake
        {
            get
            {
                return this.cStatsCol.brake;
            }

            set
            {
                this.cStatsCol.brake = value;
            }
        }

        public bool HandBrake
        {
            get
            {
                return this.cStatsCol.handbrake;
            }

            set
            {
                this.cStatsCol.handbrake = value;
            }
        }


        /// <summary>
        /// Applies a snapshot in full: decodes six state flags from bits 0 to 5 of Stats in
        /// Tool.GetBit's numbering, then steering, then teleports the transform and sets both
        /// velocities. Spawn comes first, so a snapshot with bit 0 clear queues the car's
        /// destruction while the rest of the snapshot is still applied this frame.
        /// </summary>
        public void SetFreame(CarUpdate stats)
        {
            TypeID = stats.TypeID;
            Spawn = Tool.GetBit(stats.Stats, 0);
            IsControl = Tool.GetBit(stats.Stats, 1);
            EngineOn = Tool.GetBit(stats.Stats, 2);
            DoorsLock = Tool.GetBit(stats.Stats, 3);
            Brake = Tool.GetBit(stats.Stats, 4);
            HandBrake = Tool.GetBit(stats.Stats, 5);
            Steering = stats.Steering;
            this.transform.position = stats.Pos;
            this.transform.eulerAngles = stats.rot;

            Rigidbody.velocity = stats.Vel;
            Rigidbody.angularVelocity = stats.Avel;

        }

        /// <summary>
        /// Created on first use from the Resources prefab "Aim" with no parent, so it does not move
        /// with the car and OnDestroy must remove it; FixedUpdate places it at the interpolated
        /// target point.
        /// </summary>
        public GameObject Lerptraget
        {
            get
            {
                if (lerptraget == null)
                {
                    lerptraget = Instantiate(Resources.Load<GameObject>("Aim"), null);
                    return lerptraget;
                }
                else
                {
                    return lerptraget;
                }
            }
        }

        public void OnDoorOpen()
        {
            aSource.PlayOneShot(ResqManager.only.opendoor);
        }
        public void OnDoorClose()
        {
            aSource.PlayOneShot(ResqManager.only.clostdoor);
        }
        /// <summary>
        /// Runs after the frame's Update calls and pins every seated, parented player to the seat
        /// origin chosen in Enterdoor, so they stay there whatever moved them earlier in the frame.
        /// </summary>
        void LateUpdate()
        {
            foreach (CarDoor cardoor in doorsDic.Values)
            {
                if (cardoor.SitePlayer != null)
                {
                    if (cardoor.SitePlayer.InCar && cardoor.SitePlayer.transform.parent != null)
                    {
                        cardoor.SitePlayer.transform.localPosition = Vector3.zero;
                        cardoor.SitePlayer.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    }
                }
            }
        }

        void FixedUpdate()
        {
            if (CanDrive && IsControl && EngineOn)
            {
                // Splits the vertical axis into forward gas and backward brake: move.y = -0.6
                // gives gas 0 and brake 0.6, and 0.8 gives gas 0.8 and brake 0.
                Drivetrain.inputGas = Mathf.Clamp01(UIManager.move.y);
                Drivetrain.inputBrake = Mathf.Abs(Mathf.Clamp(UIManager.move.y, -1, 0));
                Drivetrain.inputSteering = UIManager.move.x;
                Drivetrain.inputHandbrake = UIManager.jump ? 1 : 0;
            }
            else if (IsControl)
            {
                // A controlled car that is not being driven, or has its engine off, only applies
                // the stored brake and handbrake flags.
                Drivetrain.inputBrake = this.Brake ? 1 : 0;
                Drivetrain.inputHandbrake = this.HandBrake ? 1 : 0;
            }

            BuffTime = reciveSortBuff.BuffTime;

            // When the buffer holds more than the largest jitter seen, blocks are shortened: for
            // BuffTime 0.3 and MaxShockWindow 0.1, timesub is 0.2, scalblock is 0.1 / 0.3 = 1/3,
            // and each block plays three times faster until the backlog drains.
            float timesub= BuffTime- MaxShockWindow;
            if (timesub >= 0)
            {
                 scalblock= (0.1f / (0.1f + timesub));
            }else if (timesub < 0)
            {
                scalblock = 1;
            }


            // For a remote car, once the current block has run its scaled length, the next
            // buffered snapshot starts a new block; with nothing buffered, velocity is zeroed so
            // physics does not carry the car past the last known state.
            if (!IsControl&&(Time.time - stratBlockSysTime) > (blockLengthTime* scalblock))
            {
                if (Trytake(out CarUpdate update))
                {
                    EnterBlock(update);
                }
                else
                {
                    Rigidbody.velocity = Vector3.zero;
                }
            }
            else if (!IsControl)
            {
                // Within a block, per is the elapsed fraction, clamped to 0..1; a zero-length
                // block leaves per at 0 and skips interpolation, and the next tick takes a new
                // snapshot.
                float per;
                if (blockLengthTime != 0)
                {
                    per = (Time.time - stratBlockSysTime) / (blockLengthTime* scalblock);
                }
                else
                {
                    per = 0;
                }

                per = Mathf.Clamp(per, 0, 1);

                if (blockLengthTime != 0)
                {
                    Vector3 interp = Vector3.Lerp(startinfo.Pos, endinfo.Pos, per);
                    Lerptraget.transform.position = interp;
                    // Moves the car by the fraction per of the remaining gap to the interpolated
                    // point, so at per 0.5 it covers half the gap and closes in faster as the
                    // block progresses.
                    transform.position = transform.position + (interp - transform.position) * per;

                    float angly = Mathf.LerpAngle(startinfo.rot.y, endinfo.rot.y, per);
                    float addy = angly - transform.eulerAngles.y;

                    float anglz = Mathf.LerpAngle(startinfo.rot.z, endinfo.rot.z, per);
                    float addz = anglz - transform.eulerAngles.z;

                    // Only yaw is interpolated; pitch and roll keep their current values, and
                    // steering input is blended between the two snapshots.
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startinfo.rot.y, endinfo.rot.y, per), transform.eulerAngles.z);
                    Drivetrain.inputSteering = Mathf.Lerp(startinfo.Steering, endinfo.Steering, per);
                }
            }

            // Only a controlled, awake car sends, at most once per 1 / NetNew.SendRate seconds;
            // with a rate of 20 that is every 0.05 s.
            if (IsControl && (!Rigidbody.IsSleeping()) && Time.time > lastSendTime + 1f / NetNew.SendRate)
            {
                SendFrame();
                lastSendTime = Time.time;
            }
          
        }

        /// <summary>
        /// Snapshots at the start and end of the current interpolation block, set by EnterBlock.
        /// </summary>
        CarUpdate startinfo;
        CarUpdate endinfo;
        /// <summary>
        /// Factor applied to the block length from the buffer backlog; 1 means normal speed.
        /// </summary>
        public float scalblock;

        public float stratBlockDataTime;
        /// <summary>
        /// Local Time.time when the current block began; FixedUpdate measures elapsed time from
        /// here.
        /// </summary>
        public float stratBlockSysTime;

        /// <summary>
        /// Sender-time span of the current block in seconds, kept between 0 and 1.5 by EnterBlock.
        /// </summary>
        public float blockLengthTime = 0;
        /// <summary>
        /// Backlog value copied from reciveSortBuff on each physics tick and after each take.
        /// </summary>
        public float BuffTime = 0;

        /// <summary>
        /// Unseats every occupant so that no player keeps a door reference to a destroyed car, and
        /// removes the unparented interpolation marker.
        /// </summary>
        void OnDestroy()
        {
            if (lerptraget != null) Destroy(lerptraget);
            foreach (var item in doorsDic)
            {
                if (item.Value.SitePlayer != null)
                {
                    Kickdoor(item.Value.SitePlayer, item.Key);
                }
            }
        }


        /// <summary>
        /// Seats a player: runs the door's enter hook, picks the sitting animation side from the
        /// door, and parents the player to the door's grandparent at zero local pose. It then links
        /// player and door both ways; LateUpdate keeps the player at that origin.
        /// </summary>
        public void Enterdoor(CarDoor carDoor, GamePlayer gamePlayer)
        {
            Debug.Log("上车");
            carDoor.OnEnterDoor();
            gamePlayer.AnimPlay.Animator.SetBool("SiteRight", carDoor.RightSide);

            gamePlayer.transform.parent = carDoor.transform.parent.parent;
            gamePlayer.transform.localPosition = Vector3.zero;
            gamePlayer.transform.localRotation = Quaternion.Euler(Vector3.zero);
            gamePlayer.CurrentDoor = carDoor ;
            gamePlayer.CurrentDoor.SitePlayer = gamePlayer;
            gamePlayer.InCar = true;
         
        }

        /// <summary>
        /// Unseats a player: stops the shared radio stream only when the local player leaves,
        /// clears InCar and, if a door is linked, runs the door's exit hook before breaking the
        /// two-way link.
        /// </summary>
        public void Kickdoor(GamePlayer sitplayer, byte doorid)
        {
            Debug.Log("下车");
            if (sitplayer.Gid == NetNew.gid)
            {
                ManagerGame.only.RudioStream.Stop();
            }
            sitplayer.InCar = false;
            if (sitplayer.CurrentDoor != null)
            {
                sitplayer.CurrentDoor.OnOutDoor();
                sitplayer.CurrentDoor.SitePlayer = null;
                sitplayer.CurrentDoor = null;

            }
        }

        /// <summary>
        /// Sends only while connected. A moved car leaving sleep first resends the last snapshot
        /// from before it moved, marked by Addfastapply, then the current one. A car that stopped
        /// sends one last snapshot and enters sleep, after which unchanged frames send nothing.
        /// Every connected call refreshes lastupdate.
        /// </summary>
        void SendFrame()
        {
            if (NetNew.CStatus == CStatusenum.connected)
            {
                if (lastupdate.Pos != this.transform.position)
                {
                    if (SleepMode)
                    {
                        //send inmove 
                        lastupdate.Stats = Addfastapply(lastupdate.Stats);
                        NetNew.SendBuff.TryAdd(new SysRpc(false, 7, 0, lastupdate));
                        NetNew.SendBuff.TryAdd(new SysRpc(false, 7, 0, GetStatsPkg()));
                        SleepMode = false;
                    }
                    else
                    {
                        //send inmove 
                        NetNew.SendBuff.TryAdd(new SysRpc(false, 7, 0, GetStatsPkg()));
                    }
                }
                else if (!SleepMode)
                {
                    SleepMode = true;
                    NetNew.SendBuff.TryAdd(new SysRpc(false, 7, 0, GetStatsPkg()));
                }

                lastupdate = GetStatsPkg();
            }
        }

        /// <summary>
        /// Upper bound in seconds for MaxShockWindow.
        /// </summary>
        const float CrazySpeedLimit = 0.5f;

       

        /// <summary>
        /// Sets the lowest bit of the stats byte and returns the result; SendFrame uses it to flag
        /// the pre-movement snapshot.
        /// </summary>
        byte Addfastapply(byte input)
        {
            input |= 1;//把最后1位设置为1
            return input;
        }

        /// <summary>
        /// Builds a snapshot of the car now: local time, ids, flags packed by CStatsCol.Getbyte,
        /// steering, pose and both velocities.
        /// </summary>
        public CarUpdate GetStatsPkg()
        {

            return new CarUpdate(Timetag, CarID, TypeID, this.cStatsCol.Getbyte(), Steering, transform.position, transform.eulerAngles, Rigidbody.velocity, Rigidbody.angularVelocity);
        }

        /// <summary>
        /// Starts an interpolation block from a buffered snapshot; a zero timetag counts as no
        /// message and is only logged.
        /// </summary>
        void EnterBlock(CarUpdate newmsg)
        {
            if (newmsg.Timetag != 0)
            {
                // The first block starts and ends on the same snapshot; later blocks start where
                // the previous one ended, so consecutive blocks join without a jump.
                if (endinfo.Timetag == 0)  //首次进入block
                    startinfo = newmsg;
                else
                    startinfo = endinfo;

                endinfo = newmsg;

                stratBlockDataTime = startinfo.Timetag;
                stratBlockSysTime = Time.time;

                // When Tool.GetBit reports bit 7 set, the start time is moved to the end time, so
                // the block length becomes 0 and the snapshot is applied without interpolation.
                if (Tool.GetBit(newmsg.Stats, 7))
                {
                    startinfo.Timetag = endinfo.Timetag;
                    Debug.Log("carfastapply");
                }

                // For a start of 10.0 and an end of 10.1, the block lasts 0.1 s.
                blockLengthTime = endinfo.Timetag - startinfo.Timetag;


                if (blockLengthTime < 0) blockLengthTime = 0;//避免时间逆流对处理的影响


                Debug.Log("EnterBlock SetFreame:" + startinfo.Stats);
                // Snaps the car to the block start, including its flags.
                SetFreame(startinfo);

                // Spans above 1.5 s are cut to 1 s, so 2.0 becomes 1.0 while 1.2 stays.
                if (blockLengthTime > 1.5) blockLengthTime = 1;//避免一秒一次轮换以下的停顿

            }
            else
            {
                Debug.LogError("Move is null");
            }
        
        }

        /// <summary>
        /// Sender time and local receive time of the previous snapshot, used to measure jitter.
        /// </summary>
        float lastPkgtime = 0;
        float lastNetRecivetime = 0;
        /// <summary>
        /// Local gap minus sender gap between the last two snapshots: packets sent 0.1 s apart that
        /// arrive 0.25 s apart give 0.15.
        /// </summary>
        public float thisNetShock = 0;
        /// <summary>
        /// Largest positive jitter seen, capped at CrazySpeedLimit; this class only ever raises it.
        /// </summary>
        public float MaxShockWindow = 0;
        /// <summary>
        /// Handles car messages by subxieyi: 0 is a state snapshot and 1 a radio station.
        /// </summary>
        public void OnRecive(SysRpc rpc)
        {
            switch (rpc.subxieyi)
            {
                case 0:
                    CarUpdate update = (CarUpdate)rpc.rpcobject;
                   cStatsCol.Set(update.Stats);
                    // When the received flags mark the car as controlled, its pose is set
                    // directly; otherwise the snapshot is queued for FixedUpdate to interpolate.
                    if (cStatsCol.incon)
                    {
                        this.transform.position = update.Pos;
                        this.transform.eulerAngles = update.rot;
                    }
                    else
                    {
                        reciveSortBuff.Add(update);
                    }

                    // The first snapshot sets both baselines, so its jitter is 0.
                    if (lastPkgtime == 0)
                        lastPkgtime = update.Timetag; 
                    if (lastNetRecivetime == 0)
                        lastNetRecivetime = UnityEngine.Time.time;

                    float discalPkgTime = update.Timetag- lastPkgtime;
                    float discalNetTime= UnityEngine.Time.time - lastNetRecivetime;
                    thisNetShock = discalNetTime- discalPkgTime;

                    if (thisNetShock > 0)
                    {
                        if (thisNetShock> MaxShockWindow)
                        {
                            MaxShockWindow = thisNetShock;
                            if (MaxShockWindow > CrazySpeedLimit) MaxShockWindow = CrazySpeedLimit;
                        }
                    }

                    lastPkgtime = update.Timetag;
                    lastNetRecivetime = UnityEngine.Time.time;
                    break;
                case 1:
                    CarRadio carradio = (CarRadio)rpc.rpcobject;
                    // The radio is applied only once the local player exists; the setter then
                    // checks whether that player sits in this car.
                    if (ManagerGame.PlayerList.TryGetValue(NetNew.gid, out GamePlayer player))
                    {
                        this.CarRadio = carradio;
                    }
                    else
                    {
                        Debug.Log("recive radio:our player no exist!");
                    }
                    break;
            }

        }

        /// <summary>
        /// Takes the next buffered snapshot if there is one and refreshes BuffTime after the
        /// removal.
        /// </summary>
        public bool Trytake(out CarUpdate outpkg)
        {
            bool ret= reciveSortBuff.TryGet(out  outpkg);
            BuffTime = reciveSortBuff.BuffTime;
            return ret;
        }

    }

    /// <summary>
    /// Six car state flags, stored as bools and exchanged as one byte.
    /// </summary>
    public struct CStatsCol
    {
        public bool spawn;

        public bool incon;//上下线
        public bool engineOn;//启关引擎状态：
        public bool DoorLock;
        public bool brake;//刹车状态：
        public bool handbrake;//手刹状态：

        /// <summary>
        /// Reads the flags from bits 0 to 5 in Tool.GetBit's numbering, in the same order as
        /// SetFreame.
        /// </summary>
        public void Set(byte input)
        {
            spawn = Tool.GetBit(input, 0);
            incon = Tool.GetBit(input, 1);
            engineOn = Tool.GetBit(input, 2);
            DoorLock = Tool.GetBit(input, 3);
            brake = Tool.GetBit(input, 4);
            handbrake = Tool.GetBit(input, 5);
        }

        /// <summary>
        /// Packs the flags from the top bit down, from spawn at 0x80 to handbrake at 0x04, leaving
        /// the two lowest bits clear; GetStatsPkg sends this byte.
        /// </summary>
        public byte Getbyte()
        {
            byte _out = 0;
            if (spawn) _out |= 0b1000_0000;
            if (incon) _out |= 0b0100_0000;
            if (engineOn) _out |= 0b0010_0000;
            if (DoorLock) _out |= 0b0001_0000;
            if (brake) _out |= 0b0000_1000;
            if (handbrake) _out |= 0b0000_0100;
            return _out;
        }

        /// <summary>
        /// Same packing, with the given control and spawn flags in place of the stored ones.
        /// </summary>
        public byte Getbyte(bool _iscon, bool _isspawn)
        {
            byte _out = 0;
            if (_isspawn) _out |= 0b1000_0000;
            if (_iscon) _out |= 0b0100_0000;
            if (engineOn) _out |= 0b0010_0000;
            if (DoorLock) _out |= 0b0001_0000;
            if (brake) _out |= 0b0000_1000;
            if (handbrake) _out |= 0b0000_0100;
            return _out;
        }
    }



}
