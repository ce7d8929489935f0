/*
 * Drives a store window where one slider chooses between a free rewarded ad and the paid coin
 * packs listed in ResqManager. Update redraws the labels each frame from the current selection,
 * and OnSelect either shows the ad, whose finished result reports an ad reward to the server, or
 * hands the chosen pack's StoreID to Purchaser.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utf8Json;


namespace MyCode
{
	//购买窗口
	public class PurchsWindows : MonoBehaviour
	{
				private void Awake()
		{
			// Set in Awake so the callback is in place before any Show call made through OnSelect.
			options.resultCallback = HandleShowResult;
		}

			private void HandleShowResult(ShowResult result)
		{
			if (result == ShowResult.Finished)
			{
			Debug.Log("Video completed - Offer a reward to the player");
			PurchReback thisPur = new PurchReback();
			thisPur.pdtID = "0";//广告商品
			thisPur.pdtToken = "true";
			// Only a fully watched ad sends this reward message; skipped or failed ads just log.
			NetNew.SendData((byte)RpcSendBase.RpcType.PurchRebackd, JsonSerializer.Serialize(thisPur));
				
			}
			else if (result == ShowResult.Skipped)
			{
				UnityEngine.Debug.LogWarning("Video was skipped - Do NOT reward the player");

			}
			else if (result == ShowResult.Failed)
			{
				UnityEngine.Debug.LogError("Video failed to show");
			}
		}
		ShowOptions options = new ShowOptions();
		public Slider slider;//左右选择
		public Text DisplayGetMoneyCount;//实时获取钱数量
		public Text ButtonWord;//按钮上字样
		public Image AdMoive;//广告图片


		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			//每帧更新
			PurchItem purchMonyInfo;
			var currentSelect = GetCurrentSelect(out purchMonyInfo);
			// Selection 0 is the ad, and -1 from an empty list or an exception also falls into the
			// ad branch here.
			if (currentSelect> 0)
			{
				DisplayGetMoneyCount.text = "$" + purchMonyInfo.GetCoinNumber;
				ButtonWord.text = "Get it $" + purchMonyInfo.StoreID;
				AdMoive.enabled = false;
			}
			else
			{
				AdMoive.enabled = true;
				DisplayGetMoneyCount.text = "$500";
				ButtonWord.text = "Get Money Free!";
			}
		}
		public int GetCurrentSelect(out PurchItem purchMonyInfo)
		{
			purchMonyInfo = null;
			//设当前选择了那一个钱
			try
			{
				if (ResqManager.only.PurchMoneyList.Count > 0)
				{
					// Integer division happens before the +1, so with 3 packs the step is 100/3 +
					// 1 = 34; a slider value of 50 gives ceil(50/34) = 2, the second pack, and 0
					// gives 0, the ad.
					float RstoreBetwheen = 100 / ResqManager.only.PurchMoneyList.Count + 1;

					int CurrentItem = Mathf.CeilToInt(slider.value / RstoreBetwheen);

					if(CurrentItem>0)
					 purchMonyInfo = ResqManager.only.PurchMoneyList[CurrentItem - 1];

					return CurrentItem;
				}
				else
				{
					UnityEngine.Debug.LogError("PurchMoneyList null");
				}
				return -1;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("PurchsWindows GetCurrentSelect() Exception:" + e.Message);
				return -1;
			}
		}
		public void OnSelect()
		{
			//处理购买逻辑
			PurchItem purchMonyInfo;
			var GetCurrentSelectnumber = GetCurrentSelect(out purchMonyInfo);
			var currentSelect = GetCurrentSelect(out purchMonyInfo);
			// Only 0 shows the ad; -1 from an empty list or an error does nothing.
			if (currentSelect == 0)
			{
				Advertisement.Show(options);
			}
			else if (currentSelect > 0)
			{
				Purch(purchMonyInfo);
			}

		}
		public void OnClost()
		{
			//关闭界面
			Destroy(gameObject);
		}
		public bool Purch(PurchItem monyinfo)
		{
			Purchaser.only.BuyProductID(monyinfo.StoreID);
			return false;
		}

	}

	public class PurchItem
	{
		public string StoreID;
		public string GetCoinNumber;
	}

}
