/*
 * A trigger spot that holds one dancer and writes its TrigerID into
 * StageManager.only.CurrentSelectDancerID while something is inside its collider. Assigning a
 * dancer resets that dancer's animator and moves it onto the spot. Assigning null disables the
 * trigger. The selection id is shared by all triggers, and 99 is written when a trigger is
 * disabled or left.
 */
using UnityEngine;
namespace MyCode
{
    public class choosetriger : MonoBehaviour
    {
        Dancer d;
        public uint TrigerID;

        bool cantriger = true;
        public bool CanTriger
        {
            get => cantriger;
            set
            {
                cantriger = value;
                // Disabling writes 99 whichever trigger currently holds the selection.
                if (cantriger == false)
                {
                    StageManager.only.CurrentSelectDancerID = 99;
                }
            }
        }
        public Dancer dancer
        {
            get => d;
            set
            {
                d = value;
                if (value == null) CanTriger = false;
                else
                {
                    value.Animtor.applyRootMotion = false;
                    value.Animtor.SetBool("OnSelect", false);
                    value.Animtor.SetBool("OnChoose", false);
                    // Plays state "none" from its start on layer 1, the layer whose normalizedTime
                    // Dancer.Update watches.
                    value.Animtor.PlayInFixedTime("none", 1, 0);
                    value.transform.position = transform.position;
                    value.transform.rotation = transform.rotation;
                    value.isdancing = false;
                    CanTriger = true;
                }
            }
        }
        /// <summary>
        /// The field is static, so the tip cooldown is shared by all triggers. Starting at -120
        /// lets the first entry show the tip at once.
        /// </summary>
        public static float lasttiptime = -120;
        private void OnTriggerEnter(Collider other)
        {
            if (CanTriger)
            {
                // The two tip lines appear at most once every 30 seconds of real time, even while
                // paused.
                if (Time.realtimeSinceStartup - lasttiptime > 30)
                {
                    TextBroadManager.AddMessage("提示:点击这里输入" + Tool.TextSetColor("green", "/invite") + "来邀请跳舞");
                    TextBroadManager.AddMessage("TIP:Touch here to input " +  Tool.TextSetColor("green", "/invite")+ " to invite dancer.");
                    lasttiptime = Time.realtimeSinceStartup;
                }
                StageManager.only.CurrentSelectDancerID = TrigerID;
            }


        }
        private void OnTriggerExit(Collider other)
        {
            if (CanTriger)
            {
                // The selection is only reset if it still belongs to this trigger, so leaving one
                // spot after entering another keeps the newer selection.
                if (StageManager.only.CurrentSelectDancerID == TrigerID)
                {
                    StageManager.only.CurrentSelectDancerID = 99;
                }
            }



        }
    }
}
