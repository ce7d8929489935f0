using UnityEngine;

namespace MyCode
{
    /// <summary>
    /// The main camera (globeCamera) and the world point it looks at (CameraWorldhit).
    /// </summary>
    public class CamerasManager : MonoBehaviour
    {
        public static CamerasManager only;
        public Transform globeCamera;
        public Vector3 CameraWorldhit;
        public float AimDistance = 20;

        private void Awake()
        {
            only = this;
        }
        private void Update()
        {
            CameraWorldhit = globeCamera.position + globeCamera.forward * AimDistance;
        }
    }
}
