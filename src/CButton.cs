using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyCode
{
    /// <summary>
    /// Touch button: Press is true while it is held, OnClick fires when it goes down.
    /// </summary>
    public class CButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool Press;
        public event Action OnClick;

        public void OnPointerDown(PointerEventData eventData)
        {
            Press = true;
            OnClick?.Invoke();
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            Press = false;
        }
    }
}
