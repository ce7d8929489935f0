using UnityEngine;
using UnityEngine.UI;

namespace MyCode
{
    /// <summary>
    /// The lock shown over a skin: IsShow shows its Image, IsLock picks the locked or open sprite.
    /// </summary>
    public class LockIcon : MonoBehaviour
    {
        public Image image;
        public Sprite lockSprite;
        public Sprite unlockSprite;

        public bool IsShow
        {
            set => image.enabled = value;
        }
        public bool IsLock
        {
            set => image.sprite = value ? lockSprite : unlockSprite;
        }
    }
}
