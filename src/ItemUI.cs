/*
 * Shows one bag item as an icon and a count. A click toggles the bag window and equips the item as
 * the local player's weapon, and the instance with ismain set registers itself as ItemUI.only.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyCode
{
    /// <summary>
    /// 注册游戏物品的小图标预制体，设置了对象的显示对应，包含：图片->icon，数量->numberText
    /// </summary>
    public class ItemUI : MonoBehaviour
    {
        //物品的背包图标
        public Image icon;
        //物品数目
        public Text numberText;

        BagItem bagItem;
        public BagItem CurrentItem
        {
            get { return bagItem; }
            // Setting an item shows its prop value as the count and loads the icon for its id.
            set
            {
                this.bagItem = value;
                this.numberText.text = value.prop.ToString();
                this.IconID = value.id;
            }
        }

        public uint IconID
        {
            // Id 0 is an empty slot: the icon turns fully transparent and the count clears. An id
            // missing from ItemsConfig logs an error and keeps the previous sprite.
            set
            {
                if (value == 0)
                {

                    icon.sprite = null;
                    icon.color = new Color(1, 1, 1, 0);
                    this.numberText.text = null;
                    
                }
                else
                {
                    if (Configer.only.ItemsConfig.TryGetValue(value, out ItemInfo item))
                    {
                        icon.color = new Color(1, 1, 1, 1);
                        icon.sprite = item.image;
                    }else
                    {

                        Debug.LogError("No Exist ReqIconInformation.");
                    }
                }
            }
        }

        public bool ismain;

        public static ItemUI only;

        private void Awake()
        {
            if (ismain) only = this;
        }

        //点击这个物品
        public void OnSelect()
        {

            // Each click flips the bag window's visibility and sets the local player's WeaponId to
            // this item.
            BagDisplayManager.only.gameObject.SetActive(!BagDisplayManager.only.gameObject.activeSelf);
            if (ManagerGame.PlayerList.TryGetValue(NetNew.gid, out GamePlayer player))
                player.WeaponId = CurrentItem.id;
            else
                Debug.LogError("playerid:" + NetNew.gid + " No exist in scene.");


        }

     


    }
}
