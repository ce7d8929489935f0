/*
 * Runs the client's main loop: each frame it advances the NetNew network layer, then drains its
 * receive queue on the main thread and dispatches each message by type and subtype to spawn,
 * update or remove players and cars, open the registration screen, show broadcast text, set money
 * or forward stage commands. Players and cars live in static dictionaries keyed by network ID,
 * shared by the spawn and despawn helpers and GetPlayer. A disconnect order schedules a delayed
 * quit that Update carries out, and OnCMD turns typed chat lines into local actions or broadcast
 * messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net.Sockets;
using Utf8Json;
using UnityStandardAssets.CrossPlatformInput;
using System.Text;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using AudioStream;

namespace MyCode
{
	//主游戏管理器
	public class ManagerGame : MonoBehaviour
	{
		public string DebugIP;
		public static readonly byte[] version = new byte[] {0, 0, 0, 1 };
		/// <summary>
		/// 游戏玩家容器
		/// </summary>
		public static Dictionary<uint, GamePlayer> PlayerList = new Dictionary<uint, GamePlayer>();
		/// <summary>
		/// 游戏载具容器
		/// </summary>
		public static Dictionary<uint, GameCar> CarList = new Dictionary<uint, GameCar>();

		/// <summary>
		/// 绑定本地ID对象并会被保存
		/// </summary>
		public const uint SaveGID = 999;
		public AudioStream.AudioStreamMinimal RudioStream;
		public static ManagerGame only;
		//手机注册预制物体
		public static GameObject register;	
		/// <summary>
		/// Zero means no quit is pending, because Update quits only when this is positive and
		/// already passed.
		/// </summary>
		static float disconnectQuitTime;
		//**********************************
		void Awake()
		{
			only = this;
			RudioStream.volume = 0.4f;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			DontDestroyOnLoad(this);
			Application.targetFrameRate = 45;
			Screen.SetResolution(1280, 720, true);
		}
		/// <summary>
		/// 出生与反出生尽量不要使用gameobject等待底层实现
		/// </summary>
		/// <param name="playerUpdate">PlayerUpdate</param>
		public static void SpawnNetPlayer(PlayerUpdate playerUpdate)
		{
			//如果不存在该玩家ID
			//创建爱可预制物体
			GameObject SpawnPlayer = GameObject.Instantiate(Resources.Load<GameObject>("Characters"));
			//修改名称
			SpawnPlayer.name = "ID" + playerUpdate.PlayerId;
			//修改位置
			SpawnPlayer.transform.position = playerUpdate.pos;
			//修改旋转角度
			SpawnPlayer.transform.eulerAngles = playerUpdate.rot;
			//取得载入玩家脚本
			GamePlayer NewGamePlayer = SpawnPlayer.GetComponent<GamePlayer>();
			// The Characters prefab may lack a GamePlayer, in which case one is added so the rest
			// of the setup has a component to work on.
			if (NewGamePlayer == null)
				NewGamePlayer = SpawnPlayer.AddComponent<GamePlayer>();
			//如果自己创建的，那么调整layer属性
			if (NetNew.gid == playerUpdate.PlayerId)
			{
				SpawnPlayer.layer = 10;
			}
			NewGamePlayer.playerIK.KStatus = IKStatus.Look;
			// Only updates an existing name card; if none was added for this player,
			// HeadTextManager logs an error and nothing else happens.
			HeadTextManager.SetHeadText(NewGamePlayer, SpawnPlayer.name);
			//加入玩家List .
			PlayerList.Add(playerUpdate.PlayerId, NewGamePlayer);
			// The Add above throws on a duplicate ID, so callers check PlayerList first; Gid is
			// set only after the player is listed.
			NewGamePlayer.Gid = playerUpdate.PlayerId;
			//皮肤信息
			NewGamePlayer.SkinID = playerUpdate.SkinID;
			NewGamePlayer.MatID = playerUpdate.MatID;
			//武器信息
			NewGamePlayer.WeaponId = playerUpdate.WeaponID;
			//装载状态
			NewGamePlayer.SetStats(playerUpdate.Stats);
			NewGamePlayer.OnRecive(playerUpdate);
		}

		public static void SpawnCar(CarUpdate carUpdate)
		{
			//如果不存在该玩家ID
			//创建爱可预制物体
			GameObject SpawnPlayer = GameObject.Instantiate(Resources.Load<GameObject>("SadenCar"));
			//修改名称
			SpawnPlayer.name = "ID car" + carUpdate.CarID;
			//修改位置
			SpawnPlayer.transform.position = carUpdate.Pos;
			//修改旋转角度
			SpawnPlayer.transform.eulerAngles = carUpdate.rot;
			//取得载入玩家脚本
			GameCar NewGameCar = SpawnPlayer.GetComponent<GameCar>();
			if (NewGameCar == null)
				NewGameCar = SpawnPlayer.AddComponent<GameCar>();
			NewGameCar.CarID= carUpdate.CarID;
			NewGameCar.SetFreame(carUpdate);
			// Add throws for an existing CarID, which the Car handler avoids by trying CarList
			// first.
			CarList.Add(carUpdate.CarID, NewGameCar);
		}
		public static void DeSpawnNetPlayer(uint gid)
		{
			//如果存在该玩家ID
			GamePlayer DespawnPlayer;
			if (PlayerList.TryGetValue(gid, out DespawnPlayer))
			{
				// Destroy takes effect at the end of the frame; removing the entry now keeps later
				// messages in this same loop from reaching the dying object.
				GameObject.Destroy(DespawnPlayer.gameObject);
				PlayerList.Remove(gid);
			}
			else
			{
				Debug.LogWarning("反出生玩家id不存在ID:" + gid);
			}
		}
		public static void DeSpawnNetCar(uint gid)
		{
			//如果存在该玩家ID
			GameCar DespawnCar;
			if (CarList.TryGetValue(gid, out DespawnCar))
			{
				GameObject.Destroy(DespawnCar.gameObject);
				CarList.Remove(gid);
			}
			else
			{
				Debug.LogWarning("反出生Car不存在ID:" + gid);
			}
		}
		//更新处理网络数据协议*******************************************************************
		void Update()
		{
			NetNew.Update();
			NetReciveLogic();			
			if (disconnectQuitTime > 0 && Time.time > disconnectQuitTime) Application.Quit();
		}
		private void OnDestroy()
		{			
			//关闭网络插件
			NetNew.OnQuit();
		}
		private void OnApplicationQuit()
		{
			NetNew.OnQuit();
		}
		//需要主线程处理的，一般是加载模块和对象的
		//一般简单的数据更新交由各个物件自己做就可以了。比如坦克
		private static void NetReciveLogic()
		{
			SysRpc sr;
			// Every queued message is handled in this frame, however many arrived since the last
			// Update.
			while (NetNew.ReciveBuff.TryDequeue(out sr))
			{
				if (sr.empty)
				{
					continue;
				}
				switch (sr.xieyi)
				{
					case (byte)RpcSendBase.RpcType.Register:
						Debug.Log("服务器:未注册角色.开始注册");
						//生成物体
						register = GameObject.Instantiate(Resources.Load<GameObject>("Register"));
						break;
					case (byte)RpcSendBase.RpcType.other:
						switch (sr.subxieyi)
						{
							case (ushort)RpcSendBase.SubType.Register:
								PlayerUpdate pu = (PlayerUpdate)sr.rpcobject;
								GamePlayer siteplayer;
								// Tool.GetBit on Stats with index 0 picks the case: true means the
								// player should exist and is updated or spawned, false means it is
								// removed.
								if (Tool.GetBit(pu.Stats, 0))
								{
									//*******************
									if (register != null)
									{
										// If the registration screen opened by a Register message
										// is still open, any presence update closes it, raises the
										// camera pivot to height 2 and switches the UI to the move
										// layout.
										GameObject.Destroy(register);
										FreeLookCam.only.m_Pivot.localPosition=new Vector3(FreeLookCam.only.m_Pivot.localPosition.x, 2, FreeLookCam.only.m_Pivot.localPosition.z);
										UIManager.uIManager.UILayout = UIType.move;
									}
									//*******************
									//如果存在该玩家ID
									if (PlayerList.TryGetValue(pu.PlayerId, out siteplayer))
									{
										//别人角色出现在视野中
										siteplayer.OnRecive(pu);
									}
									else
									{
										//如果自己刷新了
										if(pu.PlayerId == NetNew.gid) {
											// The local player appearing for the first time gets
											// the same camera and UI setup, whether or not a
											// registration screen was open.
											FreeLookCam.only.m_Pivot.localPosition=new Vector3(FreeLookCam.only.m_Pivot.localPosition.x, 2, FreeLookCam.only.m_Pivot.localPosition.z);
											UIManager.uIManager.UILayout = UIType.move;
										}


										//不存在ID，那么出生
										Debug.Log("Recive spawn gid:" + pu.PlayerId+ " SkinID:"+ pu.SkinID+" Pos:"+ pu.pos);
										SpawnNetPlayer(pu);
									}
								}
								else
								{
									Debug.Log("Recive20，antispawn gid:" + pu.PlayerId+ " SkinID:"+ pu.SkinID);
									//如果存在该玩家ID
									if (PlayerList.TryGetValue(pu.PlayerId, out siteplayer))
									{
										// Removal is attempted only for known IDs; an unknown ID
										// is just logged.
										DeSpawnNetPlayer(pu.PlayerId);
									}
									else
									{
										Debug.Log("ERROR2:recive no existID" + NetNew.gid + " dispear");
									}
								}

								break;
							case (ushort)RpcSendBase.SubType.CarryBag:
								ReciveBag.only.NewBagRecive((List<BagItem>)sr.rpcobject);
								break;
                            default:
                                break;
						}
						break;
					case (byte)RpcSendBase.RpcType.Disconnect:
						TextBroadManager.only.ShowMessage("Recive disconnect order.");
						// The disconnect payload is a byte array decoded as UTF-8 for display.
						TextBroadManager.only.ShowMessage(System.Text.Encoding.UTF8.GetString((byte[])sr.rpcobject));
						// Frames go on, so the reason shows, and Update quits five seconds later.
						disconnectQuitTime = Time.time + 5;
						break;
					case (byte)RpcSendBase.RpcType.MessageBroad:
						string recivestr = (string)sr.rpcobject;
						TextBroadManager.AddMessage(recivestr);
						break;
                    case (byte)RpcSendBase.RpcType.StagePackage:
                        switch (sr.subxieyi)
                        {
							//**********************************
							//SendMoney
                            case (ushort)RpcSendBase.SubStagePackage.SetMoney:
								Debug.Log("Recive Money"+((SetMoney)sr.rpcobject).MoneyCount);
								MoneyDisplay.MoneyCount=((SetMoney)sr.rpcobject).MoneyCount;
								break;

							//桌位
                            case (ushort)RpcSendBase.SubStagePackage.ActionInfo:
								StageManager.OnReciveCMD((stage)sr.rpcobject);
								break;
                            default:
                                break;
                        }
                        break;
					case (byte)RpcSendBase.RpcType.Car:
						switch (sr.subxieyi)
						{
							case (ushort)RpcSendBase.CarSub.Information:
								CarUpdate thisCarUpdate=(CarUpdate)sr.rpcobject;
								GameCar thisGamecar;
								// Cars follow the same presence rule as players, with Tool.GetBit
								// on Stats at index 0 choosing spawn or update versus removal.
								if (Tool.GetBit(thisCarUpdate.Stats, 0))
								{
									//如果存在该玩家ID
									if (CarList.TryGetValue(thisCarUpdate.CarID, out thisGamecar))
									{
										thisGamecar.OnRecive(sr);
									}
									else
									{
										SpawnCar(thisCarUpdate);
									}
								}
								else
								{
									//如果存在该玩家ID
									if (CarList.TryGetValue(thisCarUpdate.CarID, out thisGamecar))
									{
										// A removal for an unknown car is ignored without any log,
										// unlike players.
										DeSpawnNetCar(thisCarUpdate.CarID);
									}
								}								
								break;
							case (ushort)RpcSendBase.CarSub.CarRadio:
								CarRadio thisCarRadio = (CarRadio)sr.rpcobject;
								// The radio payload is serialized back to JSON only to log it
								// before routing it to its car.
								Debug.Log("recive radio:"+System.Text.Encoding.UTF8.GetString(JsonSerializer.Serialize(thisCarRadio)));
								GameCar radioGamecar;
								if (CarList.TryGetValue(thisCarRadio.carid, out radioGamecar))
								{
									radioGamecar.OnRecive(sr);
								}							
								else
									Debug.LogError("CarRadio:Noexist CarID.");
								break;
							default:
								break;
						}
						break;
					default:
						Debug.LogError("GameManager未知SysRpc协议:" + sr.xieyi);
						break;
				}
			}
		}
		//命令解析器
		public static void OnCMD(string cmd)
		{
			// Splitting on single spaces makes the first token the command word; an empty line
			// yields one empty token and falls through to the default broadcast.
			string[] cmds = cmd.Split(new char[] { ' ' });
			switch (cmds[0])
			{
				//服务器adminServer
				case "/changeskin":
					// Opens the registration screen locally without contacting the server; a later
					// presence update in NetReciveLogic closes it.
					register = GameObject.Instantiate(Resources.Load<GameObject>("Register"));
					break;
				//前端转后端
				case "/invite":
					Dancer dancer;
					// An invite needs the currently selected dancer to exist in StageManager; the
					// sent line carries its ID and a random int from 0 to 12, since the int
					// overload of Random.Range excludes the maximum, for example "/invite 7 4".
					if (StageManager.only.AllDancer.TryGetValue(StageManager.only.CurrentSelectDancerID, out dancer))
					{
					    NetNew.SendData((byte)RpcSendBase.RpcType.MessageBroad, Encoding.UTF8.GetBytes("/invite " + StageManager.only.CurrentSelectDancerID+" "+ UnityEngine.Random.Range(0,13)));
					}
					else
					{
						TextBroadManager.AddMessage("请站在面前邀请");
						TextBroadManager.AddMessage("please stand infront of dancer");
					}
					break;
				default:
					// Any other input, commands and plain chat alike, goes to the server verbatim
					// as a UTF-8 broadcast.
					NetNew.SendData((byte)RpcSendBase.RpcType.MessageBroad, Encoding.UTF8.GetBytes(cmd));
					break;
			}
		}
		public void OnRadioError(string error1, string error2)
		{
			Debug.Log(error1 + "|" + error2);
		}

		/// <summary>
		/// 查找Player失败时候会发送Error
		/// </summary>
		public static bool GetPlayer(long _gid, out GamePlayer siteplayer)
		{
			siteplayer = null;
			// Negative IDs fail quietly, before the cast to uint that the dictionary key needs.
			if (_gid < 0)
				return false;
			if (PlayerList.TryGetValue((uint)_gid, out siteplayer))
			{
				// A listed but null or destroyed player counts as not found, yet without the error
				// log below.
				if (siteplayer != null)
					return true;
				else
					return false;
			}
			else
			{
				Debug.LogError("MannagerGame:GetPlayer Fun Error:No Exist This Player!");
				return false;
			}
		}
	}
}
