/*
 * Drives the locally controlled player. Update reads move input from UIManager.move, sets speed
 * and jump permission from WeaponID, turns the body relative to the globe camera, and on the enter
 * input either walks the player to the nearest tagged car door or asks to leave the car.
 * FixedUpdate moves the Rigidbody and throttles calls to SendFrame. SendFrame compares the current
 * stats package with the previous one to decide whether to send and when to enter or leave sleep
 * mode. Start hooks the jump button and points the free-look camera at this transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace MyCode {
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(AnimPlay))]
    [RequireComponent(typeof(GamePlayer))]
    public class PlayerController3 : MonoBehaviour {

        GamePlayer player;
        /// <summary>
        /// Looked up lazily on first use; RequireComponent keeps a GamePlayer on the same object.
        /// </summary>
        GamePlayer GamePlayer {
            get {
                if (player == null) player = GetComponent<GamePlayer>();
                return player;
            }
            set => player = value;
        }

        uint weaponid;
        /// <summary>
        /// These properties hold no state of their own; they read and write GamePlayer, so other
        /// code sees the same values.
        /// </summary>
        public uint WeaponID { get => GamePlayer.WeaponId; set => GamePlayer.WeaponId = value; }

        public bool Crouch { get => GamePlayer.Crouch; set => GamePlayer.Crouch = value; }
        public bool Hold { get => GamePlayer.Hold; set => GamePlayer.Hold = value; }

        public bool Reload { get => GamePlayer.Reload; set => GamePlayer.Reload = value; }

        public bool CInCar { get => GamePlayer.InCar; }
        public bool OnAir { get => GamePlayer.OnAir; set => GamePlayer.OnAir = value; }

        public float MoveSpeed;
        public float SetMoveSpeed = 0.1f;
        private float lastApplyTime = 0f;
        bool allowjump;
        public bool AllowJump {
            // Reads false inside a car whatever was last stored.
            get => !CInCar && allowjump;
            set {
                allowjump = value;
            }
        }
        Vector2 InputHZ;

        public CarDoor TargetDoor;
        public bool AutoRun;

        private float lastSendTime;

        private PlayerUpdate lastupdate;

        void Start() {
            UIManager.only.JumpButton.OnClick += OnReqJump;
            GamePlayer.IsCon = true;
            FreeLookCam.only.Target = transform;
        }

        void Update() {
            if (!CInCar) {
                // Weapon 2 halves the speed and blocks jumping; ids above 2 keep whatever speed
                // and jump setting were set before.
                switch (WeaponID) {
                    case 0:
                        MoveSpeed = SetMoveSpeed;
                        AllowJump = true;
                        break;
                    case 1:
                        MoveSpeed = SetMoveSpeed;
                        AllowJump = true;
                        break;
                    case 2:
                        MoveSpeed = SetMoveSpeed / 2;
                        AllowJump = false;
                        break;
                    default:
                        break;
                }
                if (Input.GetKey(KeyCode.E))
                    Hold = true;
                else
                    Hold = false;
            }
            if (UIManager.enter&&!AutoRun) {
                // The enter input acts at most once per second and not while auto-running: outside
                // a car it starts a walk to the nearest door, inside it asks to leave through
                // GamePlayer.CurrentDoor.
                if ((Time.time - lastApplyTime) > 1) {
                    lastApplyTime = Time.time;
                    if (!CInCar) {
                        if (FindADoor())
                            AutoRun = true;
                        else
                            AutoRun = false;
                    }
                    else {
                        Debug.Log("ReqOut");
                        AutoRun = false;
                        ReqDoor(GamePlayer.CurrentDoor, false);
                    }
                }
            }
            InputHZ = UIManager.move;

            if (!CInCar && AutoRun && TargetDoor != null) {
                // Any stick input with squared length over 0.1 cancels the automatic walk.
                if (InputHZ.sqrMagnitude > 0.1f) {
                    AutoRun = false;
                }
                else {
                    Vector3 v3t = TargetDoor.transform.parent.parent.position - transform.position;
                    // The heading is made relative to the camera yaw so the synthesized input
                    // matches stick input; for example an offset of (1, 0, 1) with camera yaw 0
                    // gives 45 degrees and InputHZ of about (0.707, 0.707).
                    float angle = Mathf.Atan2(v3t.x, v3t.z) * Mathf.Rad2Deg - (CamerasManager.only.globeCamera.transform.eulerAngles.y);
                    float dis = new Vector2(v3t.x, v3t.z).sqrMagnitude;
                    // Arrival is a squared horizontal distance under 0.07, about 0.26 units, and
                    // it sends the enter request.
                    if (dis < 0.07) {
                        AutoRun = false;
                        ReqDoor(TargetDoor, true);
                    }
                    else {
                        InputHZ.x = Mathf.Sin(angle * Mathf.Deg2Rad);
                        InputHZ.y = Mathf.Cos(angle * Mathf.Deg2Rad);
                    }
                }
            }
            if (!CInCar) {
                if (Hold) {
                    // While holding, the body faces the camera yaw and the input drives the strafe
                    // parameters MoveH and MoveV.
                    transform.eulerAngles = Vector3.up * CamerasManager.only.globeCamera.transform.eulerAngles.y;

                    GamePlayer.AnimPlay.MoveH = InputHZ.x;
                    GamePlayer.AnimPlay.MoveV = InputHZ.y;
                }
                else {
                    if (InputHZ.sqrMagnitude > 0.1f) {
                        transform.eulerAngles = new Vector3(
                              0,
                              Mathf.LerpAngle(transform.rotation.eulerAngles.y,
                                  Mathf.Atan2(InputHZ.x, InputHZ.y) * Mathf.Rad2Deg + (CamerasManager.only.globeCamera.eulerAngles.y),
                               10 * Time.deltaTime),
                              0);
                    }
                    // Equals input length times MoveSpeed / SetMoveSpeed, so full input with
                    // weapon 2 gives 0.5; if MoveSpeed is still 0 the ratio is infinite and MoveV
                    // becomes 0.
                    GamePlayer.AnimPlay.MoveV = InputHZ.magnitude / (SetMoveSpeed / MoveSpeed);
                }
            }
            // Stored in local space so SendFrame can tell when the aim point has moved relative to
            // the player.
            this.GamePlayer.HitAimLocalPos = transform.InverseTransformPoint(CamerasManager.only.CameraWorldhit);
        }

        /// <summary>
        /// Picks the tagged object with the smallest squared horizontal distance below 100, i.e.
        /// within 10 units, then takes a CarDoor from its children; it sets TargetDoor and AutoRun
        /// itself as well as returning the result.
        /// </summary>
        bool FindADoor() {
            if (!CInCar) {
                GameObject[] alldoors = GameObject.FindGameObjectsWithTag("CarDoor");
                float minDis = 100f;
                Transform targrtDoor = null;
                foreach (GameObject door in alldoors) {
                    Vector3 v3t = door.transform.position - transform.position;
                    float dis = new Vector2(v3t.x, v3t.z).sqrMagnitude;
                    if (dis < minDis) {
                        minDis = dis;
                        targrtDoor = door.transform;
                    }
                }
                if (targrtDoor == null) {
                    TargetDoor = null;
                    AutoRun = false;
                    Debug.Log("Can't Find CarDoor!");
                    return false;
                }
                else {
                    Debug.Log($"TargetDoor:{targrtDoor.name}");
                    TargetDoor = targrtDoor.GetComponentInChildren<CarDoor>();
                    if (TargetDoor != null) {
                        AutoRun = true;
                        return true;
                    }
                    else {
                        Debug.Log("Can't Find CarDoor!");
                        AutoRun = false;
                        return false;
                    }
                }
            }
            else {
                Debug.LogError("InCar Try To Find Door!");
                return false;
            }
        }
        public void ReqDoor(CarDoor carDoor, bool isenter) {
            if (carDoor != null) {
                // Sends the car id, the door id, whether to enter or leave, and the current
                // position through NetNew.SendSysCmd.
                var req = new ReqEnterCar(carDoor.CarID,carDoor.doorid,isenter,transform.position);
                NetNew.SendSysCmd(0, req);
            }
            else
                Debug.LogError("ERROT:EnterCarDoor() Door Don't Has CarDoor Compent!");
        }
        void LateUpdate() {
            FreeLookCam.only.CarMode = CInCar;
        }

        public void OnReqJump() {
            if (AllowJump && !OnAir) {
                // Adds 5 to the upward velocity, only when jumping is allowed and the player is
                // not already airborne.
                GamePlayer.Rigidbody.velocity += Vector3.up * 5;
            }
        }
        /// <summary>
        /// MoveSpeed is a distance per physics step, since each step moves straight to position
        /// plus an offset.
        /// </summary>
        void FixedUpdate() {
            if (InputHZ.sqrMagnitude > 0.1f && !CInCar) {
                if (Hold) {
                    // Holding moves along both local axes at half speed; otherwise the move is
                    // along the facing that Update turned toward the input.
                    Vector3 moveTarget = transform.position +
                        transform.forward * InputHZ.y * MoveSpeed / 2f +
                        transform.right * InputHZ.x * MoveSpeed / 2f;
                    GamePlayer.Rigidbody.MovePosition(moveTarget);
                }
                else {
                    Vector3 moveTarget =
                        transform.position +
                        transform.forward * InputHZ.magnitude * MoveSpeed
                        ;
                    GamePlayer.Rigidbody.MovePosition(moveTarget);
                }
            }
            if (!CInCar) {
                // Sends NetNew.SendRate times per second on foot and once per second inside a car.
                if ((Time.time - lastSendTime) > 1.0f / NetNew.SendRate) {
                    SendFrame();
                    lastSendTime = Time.time;
                }
            } else {
                if ((Time.time - lastSendTime) > 1.0f) {
                    SendFrame();
                    lastSendTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Set when a send tick finds nothing changed; while it is set no packets go out until the
        /// position, aim or stats change.
        /// </summary>
        public bool SleepMode = false;
        private void SendFrame() {
            if (NetNew.CStatus == CStatusenum.connected) {
                // lastupdate is refreshed at the end of every connected call, so changes are
                // measured from the previous send tick.
                if (lastupdate.pos != transform.position || lastupdate.aim != GamePlayer.HitAimLocalPos || lastupdate.Stats != GamePlayer.StatsCol.Getbyte()) {
                    if (SleepMode) {
                        // On waking, the last package is resent with bit 0 set before the current
                        // one.
                        lastupdate.Stats = Addfastapply(lastupdate.Stats);
                        NetNew.SendBuff.TryAdd(new SysRpc(false, 2, 0, lastupdate));
                        NetNew.SendBuff.TryAdd(new SysRpc(false, 2, 0, GamePlayer.GetStatsPkg()));
                        SleepMode = false;
                    }
                    else {
                        NetNew.SendBuff.TryAdd(new SysRpc(false, 2, 0, GamePlayer.GetStatsPkg()));
                    }
                }
                else if (!SleepMode) {
                    SleepMode = true;
                    NetNew.SendBuff.TryAdd(new SysRpc(false, 2, 0, GamePlayer.GetStatsPkg()));
                }
                lastupdate = this.GamePlayer.GetStatsPkg();
            }
        }

        private byte Addfastapply(byte input) {
            // Sets only the lowest bit, e.g. 6 becomes 7.
            input |= 1;
            return input;
        }
    }
}
