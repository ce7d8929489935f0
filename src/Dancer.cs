/*
 * Ends a dance once the animation on Animator layer 1 has played through. It hands the dancer back
 * to its trigger and stops the shared stream if that stream is still playing this stage's music.
 */
using UnityEngine;

namespace MyCode
{
    public class Dancer : MonoBehaviour
    {
        public uint DancerID;
        Animator animator;
        public Animator Animtor
        {
            get
            {
                // The Animator is looked up on first access and cached after that.
                if (animator == null) animator = GetComponent<Animator>();
                return animator;
            }
        }
       public bool isdancing = false;
       

        private void Update()
        {
            // normalizedTime reaches 1 at the end of one pass of the current state on layer 1.
            // isdancing gates the check, so idle dancers do nothing here.
            if(isdancing && Animtor.GetCurrentAnimatorStateInfo(1).normalizedTime >= 1)
            {
                StageManager.PutDancerBackToTriger(DancerID);
                if(ManagerGame.only.RudioStream.url == StageManager.only.MusicUrl) ManagerGame.only.RudioStream.Stop();
                else Debug.Log(ManagerGame.only.RudioStream.url + "|" + StageManager.only.MusicUrl);
                

            }
        }
    }
}
