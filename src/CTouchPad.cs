using UnityEngine;

namespace MyCode
{
    /// <summary>
    /// The touch area that turns the camera; UIManager only shows and hides it.
    /// </summary>
    public class CTouchPad : MonoBehaviour
    {
    }
}
