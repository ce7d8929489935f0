/*
 * Runs the character selection screen. Awake hides the play controls, which needs
 * UIManager.uIManager already set, then loads the localization table and localizes the three
 * button labels for the system language. Start spawns a preview character, points the camera at it
 * and resets skin and material to 0. The arrow handlers cycle skin and material ids with
 * wraparound, and each change updates the preview through the CurrentID and CurrentMatid setters.
 * RegCharacter sends the choice through NetNew.SendData, and destroying the manager also destroys
 * the preview.
 */
using Assets.SimpleLocalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Utf8Json;

namespace MyCode
{
    /// <summary>
    /// 在注册UI预制体里的功能管理API
    /// 
    /// </summary>
    public class RegisterManager : MonoBehaviour
    {
        public Text Previous;
        public Text Select;
        public Text Next;


        public uint currentid;


        int addcount = 0;


        public void Awake()
        {
              UIManager.uIManager.UILayout = UIType.selectSkin;
     

            
            LocalizationManager.Read("Localization");

            // Chinese, German and Russian map to their own tables; every other system language
            // falls back to English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.German:
                    LocalizationManager.Language = "German";
                    break;
                case SystemLanguage.Russian:
                    LocalizationManager.Language = "Russian";
                    break;

                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    LocalizationManager.Language = "Chinese";
                    break;

                default:
                    LocalizationManager.Language = "English";
                    break;
            }
            // Each label's current text serves as its localization key.
            Previous.text = LocalizationManager.Localize(Previous.text);
            Select.text = LocalizationManager.Localize(Select.text);
            Next.text = LocalizationManager.Localize(Next.text);
        }
       public Vector3 pos;
        public Vector3 rot;

        public GamePlayer skinplayer;


        public uint currentMatid;

        void Start()
        {

            GameObject playgameObject = Instantiate(Resources.Load<GameObject>("Characters"));
            playgameObject.name="Skin";
            playgameObject.transform.position =pos;
            FreeLookCam.only.Target = playgameObject.transform;
            FreeLookCam.only.m_Pivot.localPosition = new Vector3(FreeLookCam.only.m_Pivot.localPosition.x, 0.83f, FreeLookCam.only.m_Pivot.localPosition.z);
            skinplayer = playgameObject.GetComponent<GamePlayer>();
            if (skinplayer == null) skinplayer = playgameObject.AddComponent<GamePlayer>();
            skinplayer.SetLookIcon(true, false);
            skinplayer.SetHeadText("请选择角色");
            skinplayer.endinfo.rot = rot;
            skinplayer.AnimPlay.Animator.PlayInFixedTime("heckshirt", 5, 0);
            // Must run after skinplayer is set, because both setters write to it.
            CurrentMatid = 0;
            CurrentID = 0;
        }

        public uint CurrentID { get => currentid;
            // Updates the preview skin and its price tag on every change.
            set
            {
                currentid = value;
                skinplayer.SkinID = value;
                ShowPrice(value);

            }
        }

        /// <summary>
        /// Wraps past the last skin: with 5 skins, 4 goes to 0.
        /// </summary>
        public void OnNext()
        {
            if (CurrentID< ResqManager.only.skinlistAll.Count-1)
                CurrentID++;
            else
                CurrentID=0;


        }

        public void OnSelect()
        {
         
            RegCharacter();
        }
        /// <summary>
        /// Wraps below 0 to the last skin: with 5 skins, 0 goes to 4, and an empty list stays at 0.
        /// </summary>
        public void OnPre()
        {
            if (CurrentID==0)
            {
                if (ResqManager.only.skinlistAll.Count!=0)
                CurrentID = (uint) (ResqManager.only.skinlistAll.Count-1);
                else                
                CurrentID = 0;
            }
            else
            CurrentID--;

        }

        /// <summary>
        /// A configured skin shows its price and lock state; an unknown id is shown locked with an
        /// unknown price.
        /// </summary>
        public void ShowPrice(uint skinid)
        {
     
            if (Configer.only.AllSkinConfig.TryGetValue(skinid, out SkinInfo skin))
            {

                skinplayer.SetHeadText("SkinID:" + skinid + " Price:$" + skin.Price);
              
                skinplayer.SetLookIcon(true, skin.Lock);

            }
            else
            {
                skinplayer.SetLookIcon(true,true);
                skinplayer.SetHeadText("SkinID:" + skinid + " Price UnKonw");

            }


        }

        /// <summary>
        /// Serializes a PlayerUpdate carrying the chosen skin and material ids, with the other
        /// fields zero or default, as JSON and sends it with NetNew.SendData under the first
        /// argument 1; the same bytes are logged as UTF-8 text.
        /// </summary>
        public void RegCharacter()
        {
            byte[] data = JsonSerializer.Serialize(new PlayerUpdate( UnityEngine.Time.time, NetNew.gid, CurrentID, CurrentMatid, 0, 0, default(Vector3), default(Vector3), default(Vector3), 9999, 0));
                NetNew.SendData(1, data);
            Debug.Log("req:"+Encoding.UTF8.GetString(data));
        }

        public uint CurrentMatid { get => currentMatid; 
            set { currentMatid = value;
                skinplayer.MatID = value;
            }
        }

        /// <summary>
        /// Same wraparound as OnPre and OnNext, applied to MatList.
        /// </summary>
        public void OnColorUp()
        {
            if (CurrentMatid == 0)
            {
                if (ResqManager.only.MatList.Count !=0)
                CurrentMatid = (uint)(ResqManager.only.MatList.Count - 1);
                else
                    CurrentMatid = 0;
            }
            else
                CurrentMatid--;
        }

        public void OnColorDown()
        {
            if (CurrentMatid < ResqManager.only.MatList.Count - 1)
                CurrentMatid++;
            else
                CurrentMatid = 0;
        }

        private void OnDestroy()
        {
            Destroy(skinplayer.gameObject);
        }
    }
}
