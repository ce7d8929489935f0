/*
 * Keeps the touch HUD alive across scenes and publishes its input. Awake registers the instance in
 * both static fields, keeps it across scene loads and starts with only the broadcast area visible.
 * Update samples the joystick and buttons into the static move, jump and enter fields each frame,
 * and GameCar.FixedUpdate reads these for driving. UILayout switches the control widgets for each
 * screen, and Escape presses count toward quitting.
 */
using UnityEngine;

namespace MyCode
{
    public class UIManager : MonoBehaviour
    {
        public static UIManager only;

        public TextBroadManager broadManager;

        public  UltimateJoystick MoveJoyStick;

        public CButton EnterButton;
        public CButton JumpButton;
        public CTouchPad TouchPad;//相机方向PAD

        /// <summary>
        /// Joystick axes as of the last Update; GameCar splits y into gas and brake.
        /// </summary>
        public static Vector2 move;
        public static bool enter;
        public static bool jump;


        public int pressEscepCount = 0;

        public static UIManager uIManager;
        public UIType UILayout
        {
            // onlybroad and selectSkin hide every control, move shows them all, and any other
            // value changes nothing.
            set
            {
                switch (value)
                {
                    case UIType.onlybroad:
                        MoveJoyStick.gameObject.SetActive(false);
                        EnterButton.gameObject.SetActive(false);
                        JumpButton.gameObject.SetActive(false);
                        TouchPad.gameObject.SetActive(false);
                        break;
                    case UIType.selectSkin:
                        MoveJoyStick.gameObject.SetActive(false);
                        EnterButton.gameObject.SetActive(false);
                        JumpButton.gameObject.SetActive(false);
                        TouchPad.gameObject.SetActive(false);
                        break;
                    case UIType.move:
                        MoveJoyStick.gameObject.SetActive(true);
                        EnterButton.gameObject.SetActive(true);
                        JumpButton.gameObject.SetActive(true);
                        TouchPad.gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
        }
        private void Awake()
        {
            only = this;
            DontDestroyOnLoad(this);
            UILayout = UIType.onlybroad;
            uIManager = this;
        }
        // Start is called before the first frame update
        void Start()
        {
          
        }
        public float lastReturnButton;
        // Update is called once per frame
        void Update()
        {

            
            // Quitting takes three Escape presses, each within 2 s of the one before. The first
            // resets the count to 0 and warns, the second warns that one press remains, and the
            // third brings the count to 2 and quits. A gap of 2 s or more starts the count over.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                pressEscepCount++;
                if (Time.time - lastReturnButton< 2)
                {
                   
                    if (pressEscepCount < 2)
                        TextBroadManager.AddMessage(Tool.TextSetColor("red", "press " + (2 - pressEscepCount) + " times to quit!(再按" + (2 - pressEscepCount) + "下退出)"));
                    else
                        Application.Quit();
                }
                else
                {
                    pressEscepCount = 0;
                    TextBroadManager.AddMessage(Tool.TextSetColor("red", "press 2 times to quit!(再按2下退出)"));
                }
                lastReturnButton = Time.time;
            }


            MoveJoyStick.GetHorizontalAxis();
            move.x = MoveJoyStick.GetHorizontalAxis();
            move.y = MoveJoyStick.GetVerticalAxis();
            jump = JumpButton.Press;
            enter = EnterButton.Press;
        }

        /// <summary>
        /// Each call instantiates another copy of the PurchMoneyWindows prefab under this HUD.
        /// </summary>
        public void ShowMoneyPurchs()
        {
            Debug.Log("OnPressPuls()");
            GameObject purchasMoneysPanel = Resources.Load<GameObject>("PurchMoneyWindows") ;
            Instantiate(purchasMoneysPanel, this.transform);
        }
    }
}
