// Stand-in for the Unity engine: the frame loop (EngineLoop), Time, Application, Debug, Input,
// Screen, SystemInfo and JsonUtility.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The player's frame loop, called by the host and the tests: Start, FixedUpdate with the
    /// physics step, Update, LateUpdate, then the destroys of the frame. Frames are paced at
    /// Application.targetFrameRate.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool quitRequested;
        public static bool Quitting => quitRequested;

        /// <summary>Runs one frame; false once the application has quit.</summary>
        public static bool Frame()
        {
            if (Time.quit) return false;
            Time.BeginFrame();
            foreach (var mb in Live()) if (!mb.started) { mb.started = true; Messages.Call(mb, "Start"); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (var mb in Live()) if (mb.started) Messages.Call(mb, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            foreach (var mb in Live()) if (mb.started) Messages.Call(mb, "Update");
            foreach (var mb in Live()) if (mb.started) Messages.Call(mb, "LateUpdate");
            DestroyPending();
            Input.EndFrame();
            if (quitRequested) Shutdown();
            return !Time.quit;
        }

        public static bool Frames(int count)
        {
            for (int i = 0; i < count; i++) if (!Frame()) return false;
            return true;
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var go in GameObject.world.ToArray())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed && mb.enabled && go.activeInHierarchy) yield return mb;
        }

        static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                Object.DestroyNow(o);
            }
        }

        /// <summary>Unity's exit: OnApplicationQuit on every behaviour, then every object is destroyed.</summary>
        static void Shutdown()
        {
            Application.RaiseQuitting();
            foreach (var mb in Live().ToArray()) Messages.Call(mb, "OnApplicationQuit");
            foreach (var go in GameObject.world.Where(g => g.transform.parent == null).ToArray()) Object.Destroy(go);
            DestroyPending();
            Time.quit = true;
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        internal static float frameTime, fixedTime;
        internal static bool inFixed, quit;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
        /// <summary>Follows real time; inside FixedUpdate it is the fixed step's time, as in Unity.</summary>
        public static float time => inFixed ? fixedTime : frameTime;
        /// <summary>
        /// In this stub it is always the frame's clamped delta, even when read inside FixedUpdate,
        /// where Unity returns fixedDeltaTime instead.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void BeginFrame()
        {
            int rate = Application.targetFrameRate;
            if (rate > 0)
            {
                double wait = lastFrame + 1.0 / rate - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = (float)Math.Min(now - lastFrame, maximumDeltaTime);
            lastFrame = now;
            frameTime = (float)now;
            if (frameTime - fixedTime > maximumDeltaTime) fixedTime = frameTime - maximumDeltaTime;
        }
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, German, Russian, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static void RaiseQuitting() => quitting?.Invoke();
        public static int targetFrameRate = -1;
        /// <summary>Only asks: the loop ends after the current frame.</summary>
        public static void Quit() => EngineLoop.quitRequested = true;

        /// <summary>From the process's culture; Chinese comes as its script, as on phones.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "zh": return CultureInfo.CurrentCulture.Name == "zh-TW" || CultureInfo.CurrentCulture.Name.Contains("Hant") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "de": return SystemLanguage.German;
                    case "ru": return SystemLanguage.Russian;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
        internal static void RaiseLog(string message, LogType type) =>
            logMessageReceived?.Invoke(message, new StackTrace(2, false).ToString(), type);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(string prefix, object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            lock (gate) Console.WriteLine(prefix + text);
            Application.RaiseLog(text, type);
        }
        public static void Log(object message) => Write("", message, LogType.Log);
        public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
        public static void LogError(object message) => Write("Error: ", message, LogType.Error);
        /// <summary>
        /// Only the type name and message are written here, with no stack trace, whereas Unity's
        /// LogException logs the exception together with its stack trace.
        /// </summary>
        public static void LogException(Exception e) => Write("Exception: ", e.GetType().Name + ": " + e.Message, LogType.Exception);
    }

    public enum KeyCode { None, Escape, E, Space, Return, W, A, S, D }

    /// <summary>Keys come from the host: Tap presses a key for one frame, Hold and Release keep it.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key) || tapped.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static void Tap(KeyCode key) { tapped.Add(key); down.Add(key); }
        public static void Hold(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) => held.Remove(key);
        internal static void EndFrame() { down.Clear(); tapped.Clear(); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int sleepTimeout;
        public static int width = 1280, height = 720;
        /// <summary>
        /// Here the size changes at once and full is ignored; Unity switches resolution only after
        /// the current frame has finished.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        /// <summary>A stable id of this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                using (var sha = System.Security.Cryptography.SHA1.Create())
                    return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id))).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Goes through Newtonsoft with FieldsJson, so public read-write properties are written
        /// too; Unity's JsonUtility serializes fields and never properties.
        /// </summary>
        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, FieldsJson.Settings);
    }

    /// <summary>JSON of public fields and read-write properties, shared with the Utf8Json stand-in.</summary>
    public class FieldsJson : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        public static readonly Newtonsoft.Json.JsonSerializerSettings Settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new FieldsJson() };
        protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization) =>
            base.CreateProperties(type, memberSerialization).Where(p => p.Writable).ToList();
    }
}
