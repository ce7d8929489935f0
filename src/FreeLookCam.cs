using UnityEngine;

namespace MyCode
{
    /// <summary>
    /// Camera rig that follows Target; the pivot sets the look height and the Camera sits in a
    /// child of it.
    /// </summary>
    public class FreeLookCam : MonoBehaviour
    {
        public static FreeLookCam only;
        public Transform Target;
        public Transform m_Pivot;
        public bool CarMode;

        private void Awake()
        {
            only = this;
        }
        private void LateUpdate()
        {
            if (Target != null) transform.position = Target.position;
        }
    }
}
