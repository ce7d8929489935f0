/*
 * Gives static access, through only set in Awake, to shared assets assigned in the inspector: door
 * sounds, materials, purchase items and skins.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Purchasing;
namespace MyCode
{
    public class ResqManager : SerializedMonoBehaviour
    {
        public static ResqManager only;
        public AudioClip opendoor;
        public AudioClip clostdoor;

        public List<Material> MatList;
        public List<PurchItem> PurchMoneyList;
        public List<SkinAll> skinlistAll;
        private void Awake()
        {
            only = this;

        }
    }
}
