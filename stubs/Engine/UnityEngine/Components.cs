// Stand-in for the Unity engine: built-in components as state holders (physics on a flat ground,
// Animator, Animation, AudioSource, renderers, Camera), placeholder assets and Ping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public RigidbodyInterpolation interpolation;
        [NonSerialized] bool moved;
        public void MovePosition(Vector3 p)
        {
            if (p != transform.position) moved = true;
            transform.position = p;
        }
        public bool IsSleeping() => !moved && velocity.sqrMagnitude < 1E-4f && angularVelocity.sqrMagnitude < 1E-4f;

        /// <summary>One physics step: a free body moves by its velocity, with gravity, above the ground at y = 0.</summary>
        internal void Step(float dt)
        {
            var start = transform.position;
            if (!isKinematic)
            {
                if (useGravity) velocity += Vector3.down * (9.81f * dt);
                var p = start + velocity * dt;
                if (p.y < 0) { p.y = 0; if (velocity.y < 0) velocity.y = 0; }
                transform.position = p;
                if (angularVelocity.sqrMagnitude > 0)
                    transform.rotation = Quaternion.Euler(angularVelocity * (dt * Mathf.Rad2Deg)) * transform.rotation;
            }
            moved = transform.position != start;
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual bool Contains(Vector3 point) => false;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2;
        public Vector3 center;
        /// <summary>An upright capsule taken as a cylinder.</summary>
        internal override bool Contains(Vector3 point)
        {
            var local = transform.InverseTransformPoint(point) - center;
            return local.x * local.x + local.z * local.z <= radius * radius && Math.Abs(local.y) <= height / 2;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Rigidbody, Collider)> inside = new HashSet<(Rigidbody, Collider)>();

        /// <summary>The ground plane y = 0 is the one thing a ray hits.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            // Unity's Raycast tests the scene's colliders. This stub ignores every collider and
            // tests only the ground plane y = 0, so a ray starting at or below it counts as a hit
            // even when it points up or level.
            if (direction.y >= 0) return origin.y <= 0;
            float t = origin.y / -direction.y * direction.magnitude;
            return t >= 0 && t <= maxDistance;
        }

        internal static void Step(float dt)
        {
            var live = GameObject.world.Where(g => g.activeInHierarchy).ToArray();
            var bodies = live.SelectMany(g => g.components.OfType<Rigidbody>()).ToArray();
            foreach (var rb in bodies) rb.Step(dt);
            var triggers = live.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.isTrigger && c.enabled).ToArray();
            foreach (var rb in bodies.Where(b => b.detectCollisions))
                foreach (var trigger in triggers.Where(t => t.gameObject != rb.gameObject))
                {
                    bool now = trigger.Contains(rb.transform.position);
                    if (now == inside.Contains((rb, trigger))) continue;
                    if (now) inside.Add((rb, trigger)); else inside.Remove((rb, trigger));
                    var message = now ? "OnTriggerEnter" : "OnTriggerExit";
                    // In Unity, a trigger event needs a Collider on both objects. Here, a
                    // Rigidbody without one still fires the event and passes null as the other
                    // collider.
                    trigger.gameObject.SendMessage(message, rb.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
                    rb.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
                }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public string name;
    }

    /// <summary>Parameters and one playing state per layer, over a placeholder clip length.</summary>
    public class Animator : Behaviour
    {
        public bool applyRootMotion;
        /// <summary>
        /// Unity takes normalizedTime from the playing clip's real length. Here every state uses
        /// this one placeholder length, 3 seconds unless it is set.
        /// </summary>
        public float clipLength = 3;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly Dictionary<int, (string state, float start)> layers = new Dictionary<int, (string, float)>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) => layers[layer] = (stateName, Time.time - fixedTime);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            layers.TryGetValue(layer, out var s) ? new AnimatorStateInfo { name = s.state, normalizedTime = (Time.time - s.start) / clipLength } : default;
    }

    /// <summary>Play fires the events of its placeholder clip, by SendMessage.</summary>
    public class Animation : Behaviour
    {
        public List<string> clipEvents = new List<string>();
        public bool Play()
        {
            foreach (var e in clipEvents) gameObject.SendMessage(e);
            return true;
        }
    }

    public class AudioClip : Object { }
    public class Mesh : Object { }
    public class Material : Object { }
    public class Sprite : Object { }

    /// <summary>Prints what it would play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Console.WriteLine("[audio] " + name + " plays " + clip?.name);
        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine("[audio] " + name + " plays " + oneShot?.name);
    }

    public class SkinnedMeshRenderer : Behaviour
    {
        public Mesh sharedMesh;
        public Material material;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float z = Math.Abs(local.z) < 1E-4f ? 1E-4f : local.z;
            return new Vector3(Screen.width / 2f + local.x / z * f, Screen.height / 2f + local.y / z * f, local.z);
        }
    }

    /// <summary>ICMP echo to the address; time stays -1 until a reply.</summary>
    public sealed class Ping
    {
        public int time = -1;
        public Ping(string address)
        {
            try
            {
                var ping = new System.Net.NetworkInformation.Ping();
                ping.PingCompleted += (s, e) =>
                {
                    if (e.Error == null && e.Reply.Status == System.Net.NetworkInformation.IPStatus.Success) time = (int)e.Reply.RoundtripTime;
                };
                ping.SendAsync(address, 1000, null);
            }
            catch (Exception) { }
        }
    }
}
