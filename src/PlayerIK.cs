using UnityEngine;

namespace MyCode
{
    /// <summary>
    /// Where the player looks or aims (reciveWorldlook) and what its hand holds, for the IK pass.
    /// </summary>
    public class PlayerIK : MonoBehaviour
    {
        public IKStatus KStatus;
        public Vector3 reciveWorldlook;
        public Transform currentHandThing;
    }
}
