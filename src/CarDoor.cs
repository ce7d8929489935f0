/*
 * Links one car door to its GameCar: the car id and lock state are read from CarMain, entering and
 * leaving both play the door's Animation, and the sound hooks forward to the car's open and close
 * handlers.
 */
using UnityEngine;

namespace MyCode {
    public class CarDoor : MonoBehaviour
    {
        public GameCar CarMain;
        public bool RightSide;
        public byte doorid;

        public uint CarID => CarMain.CarID;
        public bool IsLock => CarMain.DoorsLock;
        public GamePlayer SitePlayer;
        public Animation dooranimation;

        private void Awake() {
            dooranimation = GetComponent<Animation>();
        }

        public void OnEnterDoor() {
            dooranimation.Play();
        }

        public void OnOutDoor() {
            dooranimation.Play();
        }
        void PlayOpenDoorSound()
        {
            CarMain.OnDoorOpen();
        }
        void PlayCloseDoorSound()
        {
            CarMain.OnDoorClose();
        }
    }
}
