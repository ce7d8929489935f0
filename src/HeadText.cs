/*
 * Each frame, keeps a name label and an optional lock icon placed over a player on screen. The
 * label is hidden or resized by its distance from the camera and by whether the player's mesh is
 * visible. Assigning gamePlayer also picks up the mesh renderer used for those visibility checks,
 * so it has to be set before LateUpdate runs. Unless a camera is assigned, it is found lazily
 * under FreeLookCam.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyCode
{
    public class HeadText : MonoBehaviour
    {
        public Vector3 HeadTextOffset;
        public RectTransform headtextpos;
        public Text text;
        const int FontMaxSize = 24;
        GamePlayer player;
        public GamePlayer gamePlayer { 
            get => player;
            set
            { 
                player = value;
                // Takes the first SkinnedMeshRenderer under the player. LateUpdate reads its
                // isVisible.
                meshRenderer = value.GetComponentInChildren<SkinnedMeshRenderer>();
            }
        }
        public SkinnedMeshRenderer meshRenderer;

        Camera flowCamera;
        public Camera camera
        {
            get
            {
                if (flowCamera == null)
                {
                    flowCamera = FreeLookCam.only.GetComponentInChildren<Camera>();
                }
                return flowCamera;
            }
            set
            {
                flowCamera = value;
            }
        }

        public bool EnableLockIcon
        {
            get
            {
                // This is true only when the icon exists and display was asked for, so LateUpdate
                // never touches an icon that was never created.
                if (lockicon && showLockIcon) return true;
                else return false;
            }
            set
            {
                showLockIcon = value;
                if (value)
                {
                    // The icon is created once and reused. Setting false hides it until the next
                    // true.
                    if (lockicon == null)
                    {
                        lockicon = Instantiate(Resources.Load<GameObject>("LockIcon"), transform).GetComponent<LockIcon>();
                        LockIconpos = lockicon.GetComponent<RectTransform>();
                    }
                }
                else
                {
                    if (lockicon != null) lockicon.IsShow = false;
                }

               
            }
        }
        public bool IsLock
        {
            set
            {
                // The value is ignored until EnableLockIcon has created the icon.
                if (lockicon != null)
                {
                    lockicon.IsLock = value;
                }
            }
        }

        public Vector3 LockIconOffset;
        public RectTransform LockIconpos;
         LockIcon lockicon;
        bool showLockIcon;
        private void Awake()
        {
            headtextpos = gameObject.GetComponent<RectTransform>();
            text = headtextpos.GetComponent<Text>();
            
          
        }
        private void LateUpdate()
        {
            if (EnableLockIcon)
            {
                
                // The icon and the label each use their own world offset from the player's
                // position before projecting to the screen.
                LockIconpos.position = camera.WorldToScreenPoint(gamePlayer.transform.position + LockIconOffset);
                if (meshRenderer.isVisible) lockicon.IsShow = true;
                else lockicon.IsShow = false;
            }

            headtextpos.position = camera.WorldToScreenPoint(gamePlayer.transform.position + HeadTextOffset);

           // This is a squared distance, so ShowHeadTextDis is compared in squared units.
           float dis = (gamePlayer.transform.position - camera.transform.position).sqrMagnitude;
            
            if (dis > HeadTextManager.only.ShowHeadTextDis)
            {
                text.enabled = false;

            }
            else
            {
                if (meshRenderer.isVisible) text.enabled = true;
                else text.enabled = false;

                // The font shrinks linearly with squared distance. At dis 50 it gives 30, clamped
                // to 24. At 200 it gives 15, and from 350 on it is 0. Everything under 110 stays
                // at the 24 cap.
                text.fontSize = (int)Mathf.Clamp(-0.1f * (dis) + 35, 0, FontMaxSize);
            }

            

        }
        public void SetString (string str)
        {
            text.text = str;
        }

    }
}
