// The host's part: the minimal scene that the game scripts find through their `only` fields.
using System.Collections.Generic;
using AudioStream;
using MyCode;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Scene
    {
        /// <summary>
        /// Kept so the input commands can reach the joystick and the text board directly.
        /// </summary>
        public static UIManager UI;
        public static TextBroadManager Board;
        /// <summary>
        /// Only the top-level objects are kept here. Build activates them all at its end, in the
        /// order they were made.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>Objects are built inactive, filled in, then woken together, as a scene loads.</summary>
        static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // Only roots are deactivated. Children inherit inactivity from their root, and
            // SetParent with false keeps their local position.
            if (parent == null) { go.SetActive(false); roots.Add(go); }
            else go.transform.SetParent(parent, false);
            // Every GameObject already has a Transform, so Make<Transform> just makes an empty
            // object and fetches it instead of adding a second one.
            return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
        }
        static Vector3 At(float x, float z) => new Vector3(x, 0, z);

        public static void Build()
        {
            var manager = Make<ManagerGame>("ManagerGame");
            manager.RudioStream = manager.gameObject.AddComponent<AudioStreamMinimal>();

            var board = Board = Make<TextBroadManager>("TextBroad");
            board.bkground = Make<Image>("Background", board.transform);
            board.broad = Make<Text>("Board", board.transform);
            board.inputField = Make<InputField>("Input", board.transform);

            var ui = UI = Make<UIManager>("UIManager");
            ui.broadManager = board;
            ui.MoveJoyStick = Make<UltimateJoystick>("MoveJoyStick", ui.transform);
            ui.EnterButton = Make<CButton>("EnterButton", ui.transform);
            ui.JumpButton = Make<CButton>("JumpButton", ui.transform);
            ui.TouchPad = Make<CTouchPad>("TouchPad", ui.transform);

            Make<HeadTextManager>("HeadTexts").ShowLockIcon = true;

            var config = Make<Configer>("Configer");
            // Items are keyed by their id. The models are children of Configer, so they stay
            // inactive until Configer's root wakes.
            config.ItemsConfig = new Dictionary<uint, ItemInfo>
            {
                [1] = new ItemInfo { id = 1, handtype = 1, image = new Sprite { name = "pistol" }, model = Make<Transform>("Pistol", config.transform).gameObject, handpos = new Vector3(0, 0, 0.1f) },
                [2] = new ItemInfo { id = 2, handtype = 2, image = new Sprite { name = "rifle" }, model = Make<Transform>("Rifle", config.transform).gameObject, handpos = new Vector3(0, 0, 0.3f), handrot = new Vector3(0, 90, 0) },
            };

            var resq = Make<ResqManager>("ResqManager");
            resq.opendoor = new AudioClip { name = "opendoor" };
            resq.clostdoor = new AudioClip { name = "clostdoor" };
            resq.skinlistAll = new List<SkinAll>();
            resq.MatList = new List<Material>();
            // Three skins and three materials, at indices 0 to 2.
            for (int i = 0; i < 3; i++)
            {
                resq.skinlistAll.Add(new SkinAll { skmesh = new Mesh { name = "skin" + i } });
                resq.MatList.Add(new Material { name = "material" + i });
            }
            resq.PurchMoneyList = new List<PurchItem>
            {
                new PurchItem { StoreID = "0.99", GetCoinNumber = "1000" },
                new PurchItem { StoreID = "4.99", GetCoinNumber = "6000" },
            };

            var bag = Make<ReciveBag>("Bag");
            var panel = bag.bagDisplayManager = Make<BagDisplayManager>("BagPanel", ui.transform);
            panel.Content = Make<Transform>("Content", panel.transform).gameObject;
            panel.AlinePrefab = Resources.Load<GameObject>("Aline");
            // The panel is switched off on its own, so it stays hidden when its root UIManager is
            // activated.
            panel.gameObject.SetActive(false);

            // The Text and the MoneyDisplay share one root object.
            var money = Make<Text>("Money").gameObject.AddComponent<MoneyDisplay>();
            money.audioSource = money.gameObject.AddComponent<AudioSource>();
            money.moneyaudioClip = new AudioClip { name = "coin" };
            money.addColor = Color.green;
            money.redeceColor = Color.red;

            var stage = Make<StageManager>("Stage");
            // Three dancers, two places to dance.
            stage.loclStckPos = new Transform[2];
            // Each dancer gets a trigger zone at x = 0, 4 and 8, z = 6. For i = 0 and 1, a slot is
            // also made at z = 12. At i = 2 the index equals the slot count 2, so the continue
            // skips the slot.
            for (uint i = 0; i < 3; i++)
            {
                var dancer = Make<Dancer>("Dancer" + i, stage.transform);
                dancer.DancerID = i;
                dancer.gameObject.AddComponent<Animator>().clipLength = 2;
                var trigger = Make<choosetriger>("Trigger" + i, stage.transform);
                trigger.transform.position = At(4 * i, 6);
                var zone = trigger.gameObject.AddComponent<CapsuleCollider>();
                zone.isTrigger = true;
                zone.radius = 1.5f;
                if (i == stage.loclStckPos.Length) continue;
                stage.loclStckPos[i] = Make<Transform>("Slot" + i, stage.transform);
                stage.loclStckPos[i].position = At(4 * i, 12);
            }

            // The camera sits 4 units behind the pivot along its local z. CamerasManager aims from
            // that camera's transform.
            var cam = Make<FreeLookCam>("FreeLookCam");
            cam.m_Pivot = Make<Transform>("Pivot", cam.transform);
            var camera = Make<Camera>("Camera", cam.m_Pivot);
            camera.transform.localPosition = new Vector3(0, 0, -4);
            Make<CamerasManager>("CamerasManager").globeCamera = camera.transform;

            // All the filled-in objects go active only now, so their references are set before
            // they start.
            foreach (var root in roots) root.SetActive(true);
            // Configer's Awake starts an empty skin table; the scene fills it once awake.
            Configer.only.AllSkinConfig[0] = new SkinInfo { Lock = false, Price = 0 };
            // Skin 0 is open and free, and skin 1 is locked at 300. The other skins get no entry
            // here.
            Configer.only.AllSkinConfig[1] = new SkinInfo { Lock = true, Price = 300 };
        }
    }
}
