/*
 * Shows a bag list as rows of two item slots. ReflshBagDisplay makes the list start with a default
 * entry, grows or shrinks the row objects under Content to ceil(count/2) rows, then writes each
 * entry into slot 0 or 1 of its row. OnEnable refreshes from ReciveBag.only.ReciveBagList, and
 * other code reaches the instance through the static only set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MyCode {
    public class BagDisplayManager : MonoBehaviour
    {
        /// <summary>
        /// Rows in display order; AddLine appends and DelLine removes from the end, so row i holds
        /// entries 2i and 2i+1.
        /// </summary>
        public List<Aline> AllLineList = new List<Aline>();
        public GameObject Content;
        public GameObject AlinePrefab;
        public static BagDisplayManager only;
        
        void Awake()
        {
            only = this;
        }

        void AddLine(int v) {
            Debug.Log($"AddLine{v}");
            for (int i = 0; i < v; i++) {
                Aline a= Instantiate(AlinePrefab, Content.transform).GetComponent<Aline>();
                AllLineList.Add(a);
            }
        }
        void DelLine(int v) {
            Debug.Log($"DelLine{v}");
            int c= AllLineList.Count;
            // Walks back from the last row, so each RemoveAt hits the current end; asking for more
            // rows than exist stops at index 0.
            for (int i = 1; i <= v; i++) {
                if ((c - i) >= 0) {
                    Destroy(AllLineList[c - i].gameObject);
                    AllLineList.RemoveAt(c - i);
                }
            }
        }

        public void ReflshBagDisplay(List<BagItem> list) {
            // The caller's list is changed in place: an empty or null list gets one default entry,
            // and a list whose first id is not 0 gets one inserted at the front.
            if (list != null) {
                if (list.Count == 0)
                    list.Add(default);
                else {
                    if (list[0].id != 0)
                        list.Insert(0, default);
                }

            }
            else {
                list = new List<BagItem>();
                list.Add(default);
            }
            int count;
            if (list == null)
                count= 0;
            else
                count= list.Count;
            // For example 5 entries give 3 rows, and the last row gets hasCount 1.
            int linecount = Mathf.CeilToInt(count / 2f);

            int OldLines = AllLineList.Count;

            int hascount = 0;
            foreach (Aline item in AllLineList) {
                hascount += item.hasCount;
            }
            // Rows are only rebuilt when the entry count differs from the sum of hasCount; a
            // negative count passed to AddLine or DelLine leaves its loop doing nothing.
            if (count != hascount) {
                if (count > hascount)
                    AddLine(linecount - OldLines);
                else
                    DelLine(OldLines - linecount);
                foreach (Aline item in AllLineList) {
                    item.hasCount = 2;
                }
                if (linecount > 0) {
                    if (count % 2 == 0)
                        AllLineList[linecount - 1].hasCount = 2;
                    else
                        AllLineList[linecount - 1].hasCount = 1; 
                }
            }
            if (list != null) {
                for (int i = 0; i < list.Count; i++) {
                    // Entry i goes to row i/2, even entries into itemUI0 and odd ones into
                    // itemUI1.
                    int lineIndex = Mathf.FloorToInt(i / 2f);
                    if (i % 2 == 0)
                        AllLineList[lineIndex].itemUI0.CurrentItem = list[i];
                    else
                        AllLineList[lineIndex].itemUI1.CurrentItem = list[i];
                }
            }
        }
        
        private void OnEnable() {
            ReflshBagDisplay(ReciveBag.only.ReciveBagList);
        }

    }
}
