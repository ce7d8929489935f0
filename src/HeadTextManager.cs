/*
 * Keeps one name card per GamePlayer in a static dictionary, creating cards from the HeadText
 * resource as children of the manager and destroying them on removal. AddHeadText must run before
 * SetHeadText or RemoveHeadText for a player, and the scene instance must have run Awake so that
 * only is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyCode
{
	public class HeadTextManager : MonoBehaviour
	{
		[Header("顶部名片最大距离")]
		public uint ShowHeadTextDis = 225;//最大显示距离
		public static HeadTextManager only;
		//名片存储容器
		public static Dictionary<GamePlayer, HeadText> PlayerHeadTextList = new Dictionary<GamePlayer, HeadText>();
		//是否显示关闭字样
		public bool ShowLockIcon;
		private void Awake()
		{
			only = this;
		}
		/// <summary>
		/// 通过玩家查名片
		/// </summary>
		public static bool GetHeadText(GamePlayer gamePlayer, out HeadText headText)
		{
			if (PlayerHeadTextList.TryGetValue(gamePlayer, out headText))
				return true;
			else
				return false;
		}
		public static HeadText  AddHeadText(GamePlayer gamePlayer)
		{
			GameObject thisObject = GameObject.Instantiate(Resources.Load<GameObject>("HeadText"),only.transform);
			HeadText thisHeadText = thisObject.GetComponent<HeadText>();
			thisHeadText.EnableLockIcon = only.ShowLockIcon;
			thisHeadText.gamePlayer = gamePlayer;
			thisHeadText.SetString("head");
			// Dictionary.Add throws if the player already has a card, so each player can be added
			// once until removed.
			PlayerHeadTextList.Add(gamePlayer, thisHeadText);
			return thisHeadText;
		}
		public static HeadText SetHeadText(GamePlayer gamePlayer,string str)
		{
			HeadText thisHeadText;
			if (PlayerHeadTextList.TryGetValue(gamePlayer, out thisHeadText))
				thisHeadText.SetString(str);
			else
				UnityEngine.Debug.LogError("HeadTextManager:No Exist gamePlayer SetHeadText Faild");
			// When the player has no card this returns null after logging.
			return thisHeadText;
		}
		public static HeadText RemoveHeadText(GamePlayer gamePlayer)
		{
			HeadText thisHeadText;
			if (PlayerHeadTextList.TryGetValue(gamePlayer, out thisHeadText))
			{
				thisHeadText.EnableLockIcon = false;
				// Destroy is deferred to the end of the frame, but the entry is removed at once so
				// later lookups miss.
				Destroy(thisHeadText.gameObject);
			PlayerHeadTextList.Remove(gamePlayer);

			}
			else
				UnityEngine.Debug.LogError("HeadTextManager:No Exist Remove PlayerID");
			return thisHeadText;
		}
	}
}
