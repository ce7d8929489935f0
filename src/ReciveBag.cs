/*
 * Keeps the last bag list received and passes it to the bag display. OnPress toggles that display
 * on and off. Awake stores the instance in only so other code can reach it.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MyCode
{
    public class ReciveBag : SerializedMonoBehaviour
    {
        public static ReciveBag only;

        public List<BagItem> ReciveBagList;
        public BagDisplayManager bagDisplayManager;

        private void Awake()
        {
            only = this;
        }
        public void NewBagRecive(List<BagItem> list)
        {
            // The list is kept by reference; it is not copied.
            ReciveBagList = list;
            bagDisplayManager.ReflshBagDisplay(list);
        }
        private void Start()
        {

        }

        private void Update()
        {
          
        }

        public void OnPress ()
        {
            bagDisplayManager.gameObject.SetActive(!bagDisplayManager.gameObject.activeSelf);
        }

    

    }
}
