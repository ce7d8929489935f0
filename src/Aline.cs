/*
 * Shows zero, one or two item slots by switching the active state of two ItemUI objects, and
 * reports how many of them are active.
 */
using UnityEngine;

namespace MyCode
{
    public class Aline : MonoBehaviour
    {
        public ItemUI itemUI0;
        public ItemUI itemUI1;

        /// <summary>
        /// Reading counts the active slots, so 0, 1 or 2 reads back as set. One slot always means
        /// itemUI0. Any other value, negative or above two, hides both slots and reads back as 0.
        /// </summary>
        public int hasCount
        {
            get
            {
                int count = 0;
                if (itemUI0.gameObject.activeSelf) count++;
                if (itemUI1.gameObject.activeSelf) count++;
                return count;
            }
            set
            {
                if (value == 1)
                {
                    itemUI0.gameObject.SetActive(true);
                    itemUI1.gameObject.SetActive(false);
                }
                else if (value == 2)
                {
                    itemUI0.gameObject.SetActive(true);
                    itemUI1.gameObject.SetActive(true);
                }
                else
                {
                    itemUI0.gameObject.SetActive(false);
                    itemUI1.gameObject.SetActive(false);
                }
            }
        }
        int count;
    }
}
