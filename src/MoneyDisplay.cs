/*
 * Shows the player's money as a rich-text total, preceded by the recent changes. Setting
 * MoneyCount queues the difference with a timestamp, plays the money sound and redraws. Update
 * drops the oldest change once it is older than DisShowTime seconds, then redraws. The static
 * members reach the scene through the instance that Awake stores in only, so MoneyCount must not
 * be set before that Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MyCode
{
    public class MoneyDisplay : MonoBehaviour
    {
        public AudioClip moneyaudioClip;
        public AudioSource audioSource;
        public float DisShowTime = 4;
        public static MoneyDisplay only;
        public Color addColor;
        public Color redeceColor;
        public static Color AddColor
        {
            get => only.addColor;
        }
        public static Color RedeceColor
        {
            get => only.redeceColor;
        }
        static Queue<MoneyChange> queue = new Queue<MoneyChange>();
        public static Text money;
        private void Awake()
        {
            audioSource.clip = moneyaudioClip;
            only = this;
            money = GetComponent<Text>();
        }
        private void Start()
        {
            
        }

        public static int MoneyCount
        {
            get=>moneyCount;
            set
            { 
                // The difference is taken before moneyCount changes: going from 100 to 70 queues
                // -30, and going from 70 to 100 queues +30.
                AddTag(value - moneyCount);
                moneyCount = value;
                Reflash();
            }
        }

      
        static void AddTag(int change)
        {
            only.audioSource.Play();
            queue.Enqueue(new MoneyChange(Time.time, change));
        }
        static void Reflash()
        {
            money.text =  GetAll();
        }

        static int moneyCount;
        static string GetAll ()
        {
            // The dollar sign is size 64 and the number two points smaller, both wrapped in green.
            string re = Tool.TextSetColor("green",Tool.TextSetSize(64,"$") + Tool.TextSetSize(64-2,moneyCount.ToString()));
            string s = null;
            foreach (var item in queue)
            {
                // s starts as null, and concatenation treats null as empty, so with no changes the
                // result is just a space before the total. Each change is drawn two points smaller
                // than the label's font size.
                s += " "  + Tool.TextSetSize((uint)(money.fontSize - 2), item.ToString());
            }
            return s + " " + re;
        }
        private void Update()
        {
            if (queue.Count > 0 )
            {
                MoneyChange m = queue.Peek();
                // Only the head is checked. Entries are queued in time order, so at most one
                // expired entry is removed per frame.
                if (Time.time - m.creatTime > DisShowTime) DelTag();
            }
        }
        void DelTag ()
        {
            queue.Dequeue();
            Reflash();
        }
        public void OnPressPuls ()
        {
            UIManager.only.ShowMoneyPurchs();
        }
    }
    public struct MoneyChange
    {
        public float creatTime;
        public int count;
        public MoneyChange (float time,int _count)
        {
            creatTime = time;
            count = _count;
        }
        public override string ToString()
        {
            // Zero counts as a gain and gets a plus sign.
            if (count >= 0) return Tool.TextSetColor(MoneyDisplay.AddColor, "+" + count.ToString());
            else return Tool.TextSetColor(MoneyDisplay.RedeceColor, count.ToString());
        }
    }
  
}
