// Stand-in for the Odin Inspector asset (Sirenix.OdinInspector): the serialized behaviour base and
// the inspector label attribute.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.All)]
    public class LabelTextAttribute : Attribute { public LabelTextAttribute(string text) { } }
}
